/*
 * Attribute classes that hold Json mapping metadata for reflection to read, and perform no
 * serialization themselves. One goes on classes, structs and enums; it keeps a Json name fixed at
 * construction plus two settable mapping switches. Two go on properties: one gives a member name,
 * a default value and a substitute type, and the other only marks a property. IgnoreDefault is a
 * single shared plain object, so a DefaultValue can match it only by reference identity.
 */
using System;
using System.Reflection;

namespace BelteNia.Comm.Serialize
{
    #region JsonSerializableAttribute

    /// <summary>
    /// 表示类型的Json名称及其属性的映射方式。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public sealed class JsonSerializableAttribute : Attribute
    {
        /// <summary>
        /// 初始化JsonSerializableAttribute类的新实例。
        /// </summary>
        /// <param name="name">类型的Json名称。</param>
        public JsonSerializableAttribute(string name)
        {
            // The name is stored as given, with no check for null or empty, and the private setter
            // keeps it fixed once the attribute is built.
            this.Name = name;
        }

        /// <summary>
        /// 获取类型的Json名称（用于"class"及枚举值）。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 获取或设置是否映射所有属性；为false时只映射带JsonField的属性。
        /// </summary>
        public bool AllProperties { get; set; }

        /// <summary>
        /// 获取或设置未指定名称的属性名是否首字母小写。
        /// </summary>
        public bool FirstSmallLetter { get; set; }
    }

    #endregion

    #region JsonFieldAttribute

    /// <summary>
    /// 表示属性对应的Json成员。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonFieldAttribute : Attribute
    {
        /// <summary>
        /// 作为DefaultValue时，缺少该成员不改变属性值。
        /// </summary>
        public static readonly object IgnoreDefault = new object();

        /// <summary>
        /// 初始化JsonFieldAttribute类的新实例（使用属性名）。
        /// </summary>
        public JsonFieldAttribute()
        {
        }

        /// <summary>
        /// 初始化JsonFieldAttribute类的新实例。
        /// </summary>
        /// <param name="name">Json成员名称。</param>
        public JsonFieldAttribute(string name)
        {
            // The parameterless constructor leaves Name null, while this one sets it; Name stays
            // publicly settable either way.
            this.Name = name;
        }

        /// <summary>
        /// 获取或设置Json成员名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取或设置默认值：等于它的值不写出，缺少该成员时设为它。
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// 获取或设置读取时代替属性类型的类型。
        /// </summary>
        public Type DefinedType { get; set; }

        /// <summary>
        /// Being internal, only code in this assembly can set or read it; nothing in these
        /// attributes assigns it, so it is null on a newly built attribute.
        /// </summary>
        internal PropertyInfo ObjectProperty { get; set; }
    }

    #endregion

    #region JsonIgnoreAttribute

    /// <summary>
    /// 表示不参与Json序列化的属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    #endregion
}
