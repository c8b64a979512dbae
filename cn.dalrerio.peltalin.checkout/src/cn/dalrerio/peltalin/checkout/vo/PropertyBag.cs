/*
 * Stores loose name-to-object properties for a business object, along with a separate match key
 * string built from key=value; segments. The two never touch each other: property calls never
 * change the match key, and match calls never change the dictionary.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.vo
{

    [Serializable]
    public sealed class PropertyBag
    {
        /// <summary>
        /// 业务特殊对象存储的属性口袋
        /// 例如活动优惠附带的传递值
        /// </summary>
        private readonly IDictionary<string, object> bag = new Dictionary<string, object>();
        /*
         *  存储匹配信息，level关系之间匹配用
         */
        private string matchKey = string.Empty;

        /// <summary>
        /// 是否有某个属性设置
        /// </summary>
        /// <param name="name"> 属性名 </param>
        public bool hasProperty(string name)
        {
            return bag.ContainsKey(name);
        }

        /// <summary>
        /// 移除某个属性
        /// </summary>
        /// <param name="name"> 属性名 </param>
        public void removeProperty(string name)
        {
            bag.Remove(name);
        }

        /// <summary>
        /// 获取某个属性值
        /// </summary>
        /// <param name="name">
        ///            属性名 </param>
        public object getProperty(string name)
        {
            object value;
            // A stored null and a missing name both return null; use hasProperty to tell them
            // apart.
            if (bag.TryGetValue(name, out value))
            {
                return value;
            }
            return null;
        }

        public object getProperty(string name, object defaultValue)
        {
            object value;
            // The default comes back only when the name is absent. A name stored with null returns
            // null.
            if (bag.TryGetValue(name, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// 设置某个属性
        /// </summary>
        public void putProperty(string name, object value)
        {
            // Overwrites any value already stored under the same name.
            bag[name] = value;
        }

        public override string ToString()
        {
            return bag.ToString();
        }

        /// <summary>
        /// 返回原Map集合
        /// </summary>
        public IDictionary<string, object> toMap()
        {
            // Returns the live dictionary, so edits made through it change this bag.
            return bag;
        }


        /**
        * 存储自动匹配信息
        */
        public void putMatchData(string key, object data)
        {
            // Null and empty-string data are ignored. Any other object is written in its string
            // form.
            if (data == null || "".Equals(data))
            {
                return;
            }
            // Example: key 'level' with data 3 gives 'level=3;', which is appended only if that
            // text is not already somewhere in the key.
            string matchData = buildMatchData(key, data);
            if (!matchKey.Contains(matchData))
            {
                matchKey += matchData;
            }
        }

        public void removeMatchData(string key, object data)
        {
            if (data == null || "".Equals(data))
            {
                return;
            }
            string matchData = buildMatchData(key, data);
            // Removes every occurrence of the segment; a segment that isn't there leaves the key
            // unchanged.
            matchKey = matchKey.Replace(matchData, "");
        }

        private string buildMatchData(string key, object data)
        {
            return key + "=" + data + ";";
        }

        public string getMatchKey()
        {
            return matchKey;
        }
    }

}
