/*
 * Declares the contracts a JSON serializer uses to exchange values with application types. Objects
 * and arrays that implement IJsonObject or IJsonArray read and write their own members through an
 * IJsonObjectInfo or IJsonArrayInfo. The proxy variants do the same for another object held in
 * Instance. During deserialization an IJsonObjectCreator builds objects and arrays and picks the
 * creator and type for each member, while IDefinedTypeList translates between types and the type
 * strings used in JSON. Every info object also carries the parent container and caller-supplied
 * state.
 */
using System;
using System.Collections.Generic;

namespace BelteNia.Comm.Serialize
{
    #region IJsonSerailizeInfo

    /// <summary>
    /// 表示序列化过程的公共信息。
    /// </summary>
    public interface IJsonSerailizeInfo
    {
        /// <summary>
        /// 获取正在读写的当前值所属的对象或数组。
        /// </summary>
        object Parent { get; }

        /// <summary>
        /// 获取或设置由序列化选项传入的状态。
        /// </summary>
        object State { get; set; }

        /// <summary>
        /// 获取或设置由序列化选项传入的指定名称的状态。
        /// </summary>
        /// <param name="stateName">状态名称。</param>
        object this[string stateName] { get; set; }
    }

    #endregion

    #region IJsonObjectInfo

    /// <summary>
    /// 表示与Json对象交换属性值的信息（属性名不区分大小写）。
    /// </summary>
    public interface IJsonObjectInfo : IJsonSerailizeInfo, IEnumerable<KeyValuePair<string, object>>
    {
        bool TryGetValue(string name, out object value);

        object GetValue(string name);

        T GetValue<T>(string name, T defaultValue);

        void AddValue(string name, object value);

        bool RemoveValue(string name);

        /// <summary>
        /// 获取指定类型中与属性名对应的属性类型。
        /// </summary>
        Type GetPropType(Type ownerType, string name);

        /// <summary>
        /// 用信息中的值设置对象的属性。
        /// </summary>
        void SetProperties(object value, params string[] ignorePropNames);

        /// <summary>
        /// 将对象的属性值加入信息。
        /// </summary>
        void GetProperties(object value, params string[] ignorePropNames);
    }

    #endregion

    #region IJsonArrayInfo

    /// <summary>
    /// 表示与Json数组交换元素值的信息。
    /// </summary>
    public interface IJsonArrayInfo : IJsonSerailizeInfo
    {
        /// <summary>
        /// Holds the element values exchanged with the serializer; because it is settable, the
        /// whole array can be replaced instead of being resized in place.
        /// </summary>
        object[] Values { get; set; }
    }

    #endregion

    #region IJsonObject

    /// <summary>
    /// 表示自行读写属性的Json对象。
    /// </summary>
    public interface IJsonObject
    {
        void GetPropValues(IJsonObjectInfo info);

        /// <summary>
        /// Lets the object name the type that a member with the given property name should be read
        /// as.
        /// </summary>
        Type GetPropType(IJsonObjectInfo info, string name);

        void SetPropValues(IJsonObjectInfo info);
    }

    #endregion

    #region IJsonArray

    /// <summary>
    /// 表示自行读写元素的Json数组。
    /// </summary>
    public interface IJsonArray
    {
        /// <summary>
        /// Lets the array name the type that the element at each index should be read as.
        /// </summary>
        Type GetElementType(IJsonArrayInfo info, int index);

        void GetElementValues(IJsonArrayInfo info);

        void SetElementValues(IJsonArrayInfo info);
    }

    #endregion

    #region IJsonObjectProxy

    /// <summary>
    /// 表示代替另一对象读写属性的Json对象。
    /// </summary>
    public interface IJsonObjectProxy : IJsonObject
    {
        object Instance { get; set; }
    }

    #endregion

    #region IJsonArrayProxy

    /// <summary>
    /// 表示代替另一集合读写元素的Json数组。
    /// </summary>
    public interface IJsonArrayProxy : IJsonArray
    {
        object Instance { get; set; }
    }

    #endregion

    #region IJsonObjectCreator

    /// <summary>
    /// 表示反序列化时创建对象、数组并指定其成员的创建者和类型的创建者。
    /// </summary>
    public interface IJsonObjectCreator
    {
        object CreateObject(Type objectType);

        /// <summary>
        /// Both ref arguments arrive holding the caller's current choice, so an implementation may
        /// leave them as they are or overwrite either one to change which creator and type are used
        /// for the property.
        /// </summary>
        void GetPropertyCreator(string propName, ref IJsonObjectCreator propCreator, ref Type propType);

        IJsonArray CreateArray(Type arrayType);

        /// <summary>
        /// Uses the same ref convention as GetPropertyCreator, applied to each element index.
        /// </summary>
        void GetElementCreator(int index, ref IJsonObjectCreator elemCreator, ref Type elemType);
    }

    #endregion

    #region IJsonElementCreatorSupport

    /// <summary>
    /// 表示为每个元素指定创建者的数组。
    /// </summary>
    public interface IJsonElementCreatorSupport
    {
        IJsonObjectCreator GetElementCreator(int index);
    }

    #endregion

    #region IJsonPropCreatorSupport

    /// <summary>
    /// 表示为每个属性指定创建者的对象。
    /// </summary>
    public interface IJsonPropCreatorSupport
    {
        IJsonObjectCreator GetPropCreator(string name);
    }

    #endregion

    #region IJsonFieldsWriter

    /// <summary>
    /// 表示在写出成员之前和之后得到通知的对象或数组。
    /// </summary>
    public interface IJsonFieldsWriter
    {
        void BeforeWriteFields(IJsonSerailizeInfo info);

        void AfterWriteFields(IJsonSerailizeInfo info);
    }

    #endregion

    #region IDefinedTypeList

    /// <summary>
    /// 表示已识别类型（类型名称、代理类型、创建者）的集合。查不到时返回null。
    /// </summary>
    public interface IDefinedTypeList
    {
        void AddTypes(params Type[] types);

        string GetTypeString(Type type);

        Type GetTypeFromString(Type defaultType, string typeString);

        Type GetProxyType(Type srcType);

        IJsonObjectCreator GetObjectCreator(Type type);
    }

    #endregion
}
