/*
 * Adapters and creators that let the serializer handle arbitrary objects, IList collections and
 * typed arrays through the same object and array protocol that JsonObject and JsonArray implement.
 * JsonObjectProxy forwards each property request to the info object together with the wrapped
 * instance. JsonListProxy reads an IList into an object array and appends parsed values back,
 * taking the element type from the collection's ICollection<T> interface through a process-wide
 * cache. JsonArrayProxy copies between a typed Array and object arrays and may replace the array
 * when the lengths differ. The two creators supply element creators, per position or uniform, for
 * deserializing arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace BelteNia.Comm.Serialize
{
    #region JsonObjectProxy

    /// <summary>
    /// 表示对象代理类。
    /// </summary>
    internal class JsonObjectProxy : IJsonObjectProxy
    {

        #region 构造方法 - 公共构造方法

        /// <summary>
        /// 初始化JsonObjectProxy类的新实例。
        /// </summary>
        public JsonObjectProxy()
        {
        }

        /// <summary>
        /// 初始化JsonObjectProxy类的新实例。
        /// </summary>
        /// <param name="instance">属性集对象。</param>
        public JsonObjectProxy(object instance)
        {
            this.Instance = instance;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置代理属性集的对象。
        /// </summary>
        public object Instance { get; set; }

        #endregion

        #region 方法 - IJsonObject 实现

        /// <summary>
        /// 获取指定属性的类型。
        /// </summary>
        /// <param name="info">Json对象信息。</param>
        /// <param name="name">属性名称。</param>
        /// <returns>属性的类型。</returns>
        public Type GetPropType(IJsonObjectInfo info, string name)
        {
            // Property types come from the runtime type of Instance, so Instance must be set
            // before this call or GetType throws.
            return info.GetPropType(this.Instance.GetType(), name);
        }

        /// <summary>
        /// 获取对象的属性集和属性值。
        /// </summary>
        /// <param name="info">用于接收属性的信息。</param>
        public void GetPropValues(IJsonObjectInfo info)
        {
            info.GetProperties(this.Instance);
        }

        /// <summary>
        /// 通过提供的属性信息设置对象的属性。
        /// </summary>
        /// <param name="info">用于设置对象属性的信息。</param>
        public void SetPropValues(IJsonObjectInfo info)
        {
            info.SetProperties(this.Instance);
        }

        #endregion

    }

    #endregion

    #region JsonListProxy

    /// <summary>
    /// 表示集合的代理类。
    /// </summary>
    internal class JsonListProxy : IJsonArrayProxy
    {
        #region 内部静态字段

        /// <summary>
        /// The open generic ICollection&lt;&gt; definition, which also marks cached types that
        /// implement no ICollection&lt;T&gt;.
        /// </summary>
        private static readonly Type GenericCollectionType = typeof(ICollection<object>).GetGenericTypeDefinition();
        /// <summary>
        /// Shared by all instances and threads, this maps a collection's runtime type to its
        /// element type or to the marker above.
        /// </summary>
        private static Dictionary<Type, Type> collectionElementTypes = new Dictionary<Type, Type>();
        /// <summary>
        /// Guards the cache: lookups share the reader lock, and inserts take the writer lock.
        /// </summary>
        private static ReaderWriterLock collectionElementTypesLock = new ReaderWriterLock();

        #endregion

        #region 字段

        private IList instance;

        private Type elementType;

        #endregion

        #region 构造方法 - 公共构造方法

        /// <summary>
        /// 初始化JsonListProxy类的新实例。
        /// </summary>
        public JsonListProxy()
        {
        }

        /// <summary>
        /// 初始化JsonListProxy类的新实例。
        /// </summary>
        /// <param name="instance">集合对象。</param>
        public JsonListProxy(IList instance)
        {
            this.instance = instance;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置此代理集合的对象。
        /// </summary>
        public object Instance
        {
            get
            {
                return this.instance;
            }
            set
            {
                this.instance = value as IList; // 集合不能是数组，因为没有Add方法。
            }
        }

        #endregion

        #region 方法 - 私有静态方法

        /// <summary>
        /// Resolves the type in three steps: a cache check under the reader lock, an unlocked
        /// interface scan, then a locked insert. If two threads miss together, both scan, but the
        /// insert keeps whichever value got in first, so every caller sees one result. Example:
        /// List&lt;int&gt; implements ICollection&lt;int&gt; and yields int, while ArrayList
        /// implements no ICollection&lt;T&gt; and yields the marker.
        /// </summary>
        private static Type GetCollectionElementType(Type type)
        {
            collectionElementTypesLock.AcquireReaderLock(Timeout.Infinite);
            Type result;
            try
            {
                collectionElementTypes.TryGetValue(type, out result);
            }
            finally
            {
                collectionElementTypesLock.ReleaseReaderLock();
            }
            // Misses store the marker, so the cache never holds null, and null here means only
            // that the type is not cached yet.
            if (result != null)
                return result;
            Type genericType = GenericCollectionType;
            foreach (Type interType in type.GetInterfaces())
            {
                if (interType.IsGenericType
                    && interType.GetGenericTypeDefinition() == GenericCollectionType)
                {
                    // The first matching interface wins, so a type that implements several
                    // ICollection<T> gets whichever one GetInterfaces lists first.
                    genericType = interType.GetGenericArguments()[0];
                    break;
                }
            }
            collectionElementTypesLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Checks again under the writer lock in case another thread stored the type after
                // the reader lock was released.
                if (!collectionElementTypes.TryGetValue(type, out result))
                    collectionElementTypes[type] = result = genericType;
            }
            finally
            {
                collectionElementTypesLock.ReleaseWriterLock();
            }
            return result;
        }

        #endregion

        #region 方法 - IJsonArray 实现

        public Type GetElementType(IJsonArrayInfo info, int index)
        {
            // The index is ignored because a list has one element type for every position; the
            // result is cached in the field after the first call.
            if (this.elementType == null)
                this.elementType = GetCollectionElementType(this.instance.GetType());
            // Turns the marker into null, meaning no element type is known.
            if (this.elementType == GenericCollectionType)
                return null;
            return this.elementType;
        }

        public void GetElementValues(IJsonArrayInfo info)
        {
            // Copies by index into a new array, so later changes to the list do not affect the
            // values handed out.
            int count = this.instance.Count;
            object[] values = new object[count];
            for (int i = 0; i < count; ++i)
                values[i] = this.instance[i];
            info.Values = values;
        }

        public void SetElementValues(IJsonArrayInfo info)
        {
            // A null value set adds nothing. Otherwise items are appended after the existing
            // contents without conversion, so a typed list may throw on an item of the wrong type.
            if (info.Values != null)
            {
                foreach (object item in info.Values)
                {
                    this.instance.Add(item);
                }
            }
        }

        #endregion

    }

    #endregion

    #region JsonArrayProxy

    /// <summary>
    /// 表示数组的代理类。
    /// </summary>
    internal class JsonArrayProxy : IJsonArrayProxy
    {
        #region 字段

        private Array instance;

        #endregion

        #region 构造方法 - 公共构造方法

        /// <summary>
        /// 初始化JsonArrayProxy类的新实例。
        /// </summary>
        /// <param name="instance">数组。</param>
        public JsonArrayProxy(Array instance)
        {
            this.instance = instance;
        }

        #endregion

        #region 方法 - IJsonArray 实现

        /// <summary>
        /// 获取此代理集合的对象。
        /// </summary>
        public virtual object Instance
        {
            get
            {
                return this.instance;
            }
            set
            {
                this.instance = value as Array;
            }
        }

        public virtual void GetElementValues(IJsonArrayInfo info)
        {
            // For reference element types, the array itself is passed through array covariance, so
            // info.Values shares storage with the instance. Value-type arrays are boxed element by
            // element into a new object array.
            if (this.instance.GetType().GetElementType().IsClass)
                info.Values = (object[])this.instance;
            else
            {
                object[] values = new object[this.instance.Length];
                for (int i = 0; i < this.instance.Length; ++i)
                    values[i] = this.instance.GetValue(i);
                info.Values = values;
            }
        }

        public virtual Type GetElementType(IJsonArrayInfo info, int index)
        {
            // Returns the declared element type for every index, for example int for an int[], and
            // null when no array is held.
            if (this.instance != null)
                return this.instance.GetType().GetElementType();
            return null;
        }

        public virtual void SetElementValues(IJsonArrayInfo info)
        {
            object[] values = info.Values;
            // With no array yet, the parsed object array itself becomes the instance.
            if (this.instance == null)
                this.instance = values;
            else
            {
                // A length mismatch replaces the array with a new one of the same element type, so
                // callers must read Instance back afterwards. For example, an int[3] that receives
                // 5 values becomes a new int[5].
                if (this.instance.Length != values.Length)
                    this.instance = Array.CreateInstance(this.instance.GetType().GetElementType(), values.Length);
                // SetValue allows only widening conversions, so a value of an incompatible type
                // throws.
                for (int i = 0; i < values.Length; ++i)
                    this.instance.SetValue(values[i], i);
            }
        }

        #endregion
    }

    #endregion

    #region JsonArrayCreator

    /// <summary>
    /// 表示用于创建不同元素类型的数组的对象实例的创建者。
    /// </summary>
    public class JsonArrayCreator : IJsonObjectCreator
    {
        #region 字段

        /// <summary>
        /// Per-position tables indexed in parallel; either may be null or shorter than the Json
        /// array.
        /// </summary>
        private Type[] elemTypes;
        private IJsonObjectCreator[] elemCreators;

        #endregion

        #region 构造方法 - 公共构造方法

        /// <summary>
        /// 初始化 JsonArrayCreator 类的新实例。
        /// </summary>
        /// <param name="elemTypes">数组元素的类型。</param>
        /// <param name="elemCreators">创建数组元素的创建者。</param>
        public JsonArrayCreator(Type[] elemTypes, IJsonObjectCreator[] elemCreators)
        {
            this.elemTypes = elemTypes;
            this.elemCreators = elemCreators;
        }

        #endregion

        #region 方法 - IJsonObjectCreator 实现

        public object CreateObject(Type objectType)
        {
            return null; // 这个属性值不会生效，而且静态的数组不能加Add方法，所以这里不创建对象。
        }

        public void GetPropertyCreator(string propName, ref IJsonObjectCreator propCreator, ref Type propType)
        {
            // 这个数组只包括类的属性，不包括数组的属性，这里就不管了。
        }

        public IJsonArray CreateArray(Type arrayType)
        {
            return null;
        }

        public void GetElementCreator(int index, ref IJsonObjectCreator elemCreator, ref Type elemType)
        {
            // Missing or out-of-range entries leave the caller's creator and type unchanged. With
            // two types, index 2 keeps whatever the caller passed in.
            if ((this.elemCreators != null) && (index >= 0) && (index < this.elemCreators.Length))
                elemCreator = this.elemCreators[index];
            if ((this.elemTypes != null) && (index >= 0) && (index < this.elemTypes.Length))
                elemType = this.elemTypes[index];
        }

        #endregion
    }

    #endregion

    #region JsonSingleArrayCreator

    /// <summary>
    /// 表示用于创建同元素类型的数组的对象实例的创建者。
    /// </summary>
    public class JsonSingleArrayCreator : IJsonObjectCreator
    {
        #region 字段

        private IJsonObjectCreator elemCreator;

        #endregion

        #region 构造方法 - 公共构造方法

        /// <summary>
        /// 初始化 JsonSingleArrayCreator 类的新实例。
        /// </summary>
        /// <param name="elemCreator">创建数组元素的创建者。</param>
        public JsonSingleArrayCreator(IJsonObjectCreator elemCreator)
        {
            this.elemCreator = elemCreator;
        }

        #endregion

        #region 方法 - IJsonObjectCreator 实现

        public object CreateObject(Type objectType)
        {
            return null; // 这个属性值不会生效，而且静态的数组不能加Add方法，所以这里不创建对象。
        }

        public void GetPropertyCreator(string propName, ref IJsonObjectCreator propCreator, ref Type propType)
        {
            // 这个数组只包括类的属性，不包括数组的属性，这里就不管了。
        }

        public IJsonArray CreateArray(Type arrayType)
        {
            return null;
        }

        public void GetElementCreator(int index, ref IJsonObjectCreator elemCreator, ref Type elemType)
        {
            // Every position gets the same creator, and elemType is never touched, so the caller's
            // type stays in effect.
            elemCreator = this.elemCreator;
        }

        #endregion
    }

    #endregion
}
