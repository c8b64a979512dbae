/*
 * Case-insensitive, string-keyed dictionary used as a generic Json object. Serialization passes
 * its pairs to the info object one at a time, and deserialization adds the parsed pairs back. No
 * property types are suggested, so values stay as parsed. The typed getters run stored values
 * through the serializer's conversion, and ToString renders the whole object as Json text.
 */
using System;
using System.Collections.Generic;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// 表示Json对象的类。
    /// </summary>
    [JsonSerializable("Object")]
    public class JsonObject : Dictionary<string, object>, IJsonObject
    {

        #region 构造方法

        /// <summary>
        /// 初始化JsonObject类的新实例。
        /// </summary>
        public JsonObject()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        #endregion

        #region 方法 - IJsonObject 实现

        void IJsonObject.GetPropValues(IJsonObjectInfo info)
        {
            // Pairs go out in dictionary enumeration order, and keys keep the casing they were
            // stored with.
            foreach (KeyValuePair<string, object> pair in this)
                info.AddValue(pair.Key, pair.Value);
        }

        Type IJsonObject.GetPropType(IJsonObjectInfo info, string name)
        {
            return null;
        }

        void IJsonObject.SetPropValues(IJsonObjectInfo info)
        {
            // Add throws on a key that is already present, and keys that differ only in case count
            // as the same key, so the object should be empty or hold no overlapping keys.
            foreach (KeyValuePair<string, object> propValue in info)
                this.Add(propValue.Key, propValue.Value);
        }

        #endregion

        #region 方法 - 公共方法

        /// <summary>
        /// 返回表示当前对象的字符串（Json格式）。
        /// </summary>
        /// <returns>表示当前对象的字符串。</returns>
        public override string ToString()
        {
            return JsonSerializer.Serialize(this);
        }

        /// <summary>
        /// 设置指定键关联的值。
        /// </summary>
        /// <param name="key">要设置值的键。</param>
        /// <param name="value">指定属性的值。</param>
        /// <returns>当前对象。</returns>
        public JsonObject SetValue(string key, object value)
        {
            // The indexer overwrites an existing key instead of throwing, and returning this
            // allows chained calls.
            this[key] = value;
            return this;
        }

        /// <summary>
        /// 获取指定键的属性值。
        /// </summary>
        /// <param name="key">属性的键。</param>
        /// <returns>属性的值。</returns>
        public object GetValue(string key)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            object result;
            // A missing key and a key stored with a null value both yield null here.
            if (this.TryGetValue(key, out result))
                return result;
            return null;
        }

        /// <summary>
        /// 获取指定键的属性值并转换为指定类型。
        /// </summary>
        /// <typeparam name="T">要转换的类型。</typeparam>
        /// <param name="key">属性的键。</param>
        /// <param name="defaultValue">当属性不存在时的默认值。</param>
        /// <returns>属性的值。</returns>
        public T GetValue<T>(string key, T defaultValue)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            object result;
            // Conversion runs whenever the key exists, so a key holding null still goes to
            // ConvertValue rather than returning defaultValue.
            if (this.TryGetValue(key, out result))
                return JsonSerializer.ConvertValue<T>(result);
            return defaultValue;
        }

        /// <summary>
        /// 获取指定键的属性值并转换为指定类型。
        /// </summary>
        /// <typeparam name="T">要转换的类型。</typeparam>
        /// <param name="key">属性的键。</param>
        /// <returns>属性的值。</returns>
        public T GetValue<T>(string key)
        {
            return GetValue(key, default(T));
        }

        #endregion

    }
}
