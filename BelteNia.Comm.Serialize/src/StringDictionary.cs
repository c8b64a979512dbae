using System;
using System.Collections.Generic;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// 表示以字符串为键的字典。
    /// </summary>
    public class StringDictionary<T> : Dictionary<string, T>
    {
        /// <summary>
        /// 初始化StringDictionary类的新实例。
        /// </summary>
        /// <param name="ignoreCase">键是否忽略大小写。</param>
        /// <param name="capacity">初始容量。</param>
        public StringDictionary(bool ignoreCase, int capacity)
            : base(capacity, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }
    }
}
