/*
 * Registers types under JSON names and resolves names back to types. It keeps two dictionaries
 * that are updated together under one reader-writer lock, so lookups from many threads can run at
 * once while registration is exclusive. A type's name is the Name of its JsonSerializableAttribute
 * when that is non-empty, otherwise the plain type name. Lookups that find nothing return null,
 * and proxy types and creators are not supported.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// 表示线程安全的已识别类型集合（按Json名称登记类型）。
    /// </summary>
    public class SafeDefinedTypeList : IDefinedTypeList
    {
        #region 字段

        /// <summary>
        /// Maps names to types; when two registered types share a name, the later one wins here,
        /// while both types keep that name in typeNames.
        /// </summary>
        private Dictionary<string, Type> nameTypes = new Dictionary<string, Type>();
        private Dictionary<Type, string> typeNames = new Dictionary<Type, string>();
        private ReaderWriterLock typesLock = new ReaderWriterLock();

        #endregion

        #region 方法 - 私有静态方法

        /// <summary>
        /// JsonSerializable指定的名称，没有时为类型名。
        /// </summary>
        private static string GetName(Type type)
        {
            // Only attributes declared directly on the type count, because inherit is false.
            JsonSerializableAttribute[] attr = type.GetCustomAttributes(typeof(JsonSerializableAttribute), false) as JsonSerializableAttribute[];
            if (attr != null && attr.Length > 0 && !string.IsNullOrEmpty(attr[0].Name))
                return attr[0].Name;
            return type.Name;
        }

        #endregion

        #region 方法 - IDefinedTypeList 实现

        public void AddTypes(params Type[] types)
        {
            typesLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                foreach (Type type in types)
                {
                    string name = GetName(type);
                    nameTypes[name] = type;
                    typeNames[type] = name;
                }
            }
            finally
            {
                typesLock.ReleaseWriterLock();
            }
        }

        public string GetTypeString(Type type)
        {
            typesLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                string name;
                return typeNames.TryGetValue(type, out name) ? name : null;
            }
            finally
            {
                typesLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// 未登记的名称若是defaultType的名称，返回defaultType；否则返回null。
        /// </summary>
        public Type GetTypeFromString(Type defaultType, string typeString)
        {
            Type type;
            typesLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (nameTypes.TryGetValue(typeString, out type))
                    return type;
            }
            finally
            {
                typesLock.ReleaseReaderLock();
            }
            // This fallback runs after the lock is released because it reads only the type's
            // attribute. For example, an unregistered defaultType whose name is Order is returned
            // for the string Order.
            if (defaultType != null && GetName(defaultType) == typeString)
                return defaultType;
            return null;
        }

        /// <summary>
        /// 不登记代理类型，总是返回null。
        /// </summary>
        public Type GetProxyType(Type srcType)
        {
            return null;
        }

        /// <summary>
        /// 不登记创建者，总是返回null。
        /// </summary>
        public IJsonObjectCreator GetObjectCreator(Type type)
        {
            return null;
        }

        #endregion
    }
}
