/*
 * Holds promotion data in one process-wide dictionary shared by every instance, keyed by strings
 * built with FormatKey. Add, Clear and TryGetData each lock that dictionary. RefreshCache empties
 * it on a background task once it can take SyncState.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cn.dalrerio.peltalin.checkout.domain;
using System.Threading.Tasks;
using PeltaLin.Infrastructure.Data;
using PeltaLin.Infrastructure.Extensions;
using PeltaLin.Persistence.Sync;

namespace DataProviders
{
    /// <summary>
    /// 促销缓存
    /// </summary>
    public class PromotionCache : ICacheable
    {
        /// <summary>
        /// Static, so all PromotionCache instances read and clear the same entries.
        /// </summary>
        private static Dictionary<string, object> cacheItems = new Dictionary<string, object>();

        public static readonly object SyncState = new object();
        private static object syncRefreshCacheState = new object();
        /// <summary>
        /// True while a refresh task is waiting for SyncState; it is read and written only under
        /// syncRefreshCacheState.
        /// </summary>
        private static bool hasWaitRefreshCache = false;
        public void Add(string key, object data)
        {
            lock (cacheItems)
            {
                cacheItems[key] = data;
            }
        }

        public void Clear()
        {
            lock (cacheItems)
            {
                cacheItems.Clear();
            }
        }

        public bool TryGetData<T>(string key, out T data) where T : class
        {
            object obj;
            bool found;
            lock (cacheItems)
            {
                found = cacheItems.TryGetValue(key, out obj);
            }
            // The type check runs outside the lock; an entry of another type counts as a miss and
            // data comes back null.
            if (found &&
                obj is T)
            {
                data = obj as T;
                return true;
            }
            else
            {
                data = null;
                return false;
            }
        }

        /// <summary>
        /// 缓存的key格式化
        /// </summary>
        /// <returns></returns>
        public static string FormatKey(params object[] datas)
        {
            var sb = new StringBuilder();
            foreach (var v in datas)
            {
                // Strings are enumerable, so they are excluded here to keep them whole instead of
                // appending them character by character.
                if (v is System.Collections.IEnumerable && !(v is string))
                {
                    var values = (v as System.Collections.IEnumerable).OrderBy();
                    foreach (var obj in values)
                    {
                        sb.Append(GetObjectString(obj));
                    }
                }
                else
                {
                    // Parts are joined with no separator, so FormatKey(1, 23) and FormatKey(12, 3)
                    // both give "123".
                    sb.Append(GetObjectString(v));
                }
            }
            return sb.ToString();
        }

        private static string GetObjectString(object obj)
        {
            // Both a null value and a ToString result of null become the text "null".
            return (obj == null ? null : obj.ToString()) ?? "null";
        }

        public void RefreshCache(string syncEntityName)
        {
            Task.Factory.StartNew(() =>
            {
                lock (syncRefreshCacheState)
                {
                    // Coalesces requests: while one task is still waiting for SyncState, further
                    // calls return at once, because that task's Clear covers them.
                    if (hasWaitRefreshCache) return;
                    hasWaitRefreshCache = true;
                }

                lock (SyncState)
                {
                    lock (syncRefreshCacheState)
                    {
                        // Reset before Clear and inside SyncState, so a request arriving after
                        // this point starts its own wait and clears again.
                        hasWaitRefreshCache = false;
                    }

                    //清空数据
                    Clear();
                }
            });
        }
    }
}
