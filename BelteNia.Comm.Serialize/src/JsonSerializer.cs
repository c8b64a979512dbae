/*
 * Static entry point of the serializer. Each public call builds a fresh JsonSerializeInfo from the
 * options, or from defaults when options is null, and hands the actual work to it along with the
 * extra type list, default type and object creator those options carry. One static type registry
 * is shared by all calls, so types added through AddDefinedTypes affect every later call. Stream,
 * file and string overloads differ only in how the source or target is opened. The remaining
 * helpers copy between JsonObject and DataRow and convert values under default settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

namespace BelteNia.Comm.Serialize
{

    /// <summary>
    /// 表示用于将Json序列化和反序列化的静态类。
    /// </summary>
    public static class JsonSerializer
    {
        #region 私有静态方法

        /// <summary>
        /// Shortcut for serialization paths, which need only the extra type list; the default type
        /// and creator are discarded.
        /// </summary>
        private static JsonSerializeInfo CreateSerializeInfo(JsonSerializeOptions options, out IDefinedTypeList additionTypes)
        {
            Type defaultType;
            IJsonObjectCreator creator;
            return CreateSerializeInfo(options, out defaultType, out creator, out additionTypes);
        }

        private static JsonSerializeInfo CreateSerializeInfo(JsonSerializeOptions options, out Type defaultType, out IJsonObjectCreator creator, out IDefinedTypeList additionTypes)
        {
            JsonSerializeFlag flag;
            // Unpacks the options; null options give the default flag and no extra types, default
            // type or creator.
            JsonSerializeOptions.CheckInitOptions(options, out flag, out additionTypes, out defaultType, out creator);
            // Each call gets its own info object, but all of them share the static definedTypes
            // registry.
            JsonSerializeInfo info = new JsonSerializeInfo(flag, definedTypes);
            if (options != null)
                options.CopyTo(info, false);
            return info;
        }

        #endregion

        #region 公共静态方法

        #region Serialize

        /// <summary>
        /// 将对象序列化至指定流。
        /// </summary>
        /// <param name="destStream">目标流。</param>
        /// <param name="value">要序列化的对象。</param>
        public static void Serialize(Stream destStream, object value)
        {
            // A null options argument means default settings for the whole call.
            Serialize(destStream, value, null);
        }

        /// <summary>
        /// 使用指定的序列化选项将对象序列化至指定流。
        /// </summary>
        /// <param name="destStream">目标流。</param>
        /// <param name="value">要序列化的对象。</param>
        /// <param name="options">序列化选项。</param>
        /// <exception cref="SystemException">系统错误。</exception> 
        public static void Serialize(Stream destStream, object value, JsonSerializeOptions options)
        {
            IDefinedTypeList additionTypes;
            JsonSerializeInfo info = CreateSerializeInfo(options, out additionTypes);
            // Extra types from the options reach this call only through the argument, while the
            // shared registry was handed to the info when it was built.
            info.Serialize(destStream, value, additionTypes);
        }

        /// <summary>
        /// 将对象序列化至指定文件（以UTF-8编码）。
        /// </summary>
        /// <param name="path">目标文件的路径。</param>
        /// <param name="value">要序列化的对象。</param>
        /// <exception cref="System.IO.FileNotFoundException">文件不存在。</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">目录不存在。</exception>
        /// <exception cref="System.IO.IOException">发生一般性I/O错误。</exception>
        /// <exception cref="System.UnauthorizedAccessException">无权限对该文件进行写操作。</exception>
        public static void SerializeFile(string path, object value)
        {
            SerializeFile(path, value, null);
        }

        /// <summary>
        /// 使用指定的序列化选项将对象序列化至指定文件（以UTF-8编码）。
        /// </summary>
        /// <param name="path">目标文件的路径。</param>
        /// <param name="value">要序列化的对象。</param>
        /// <param name="options">序列化选项。</param>
        /// <exception cref="System.IO.FileNotFoundException">文件不存在。</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">目录不存在。</exception>
        /// <exception cref="System.IO.IOException">发生一般性I/O错误。</exception>
        /// <exception cref="System.UnauthorizedAccessException">无权限对该文件进行写操作。</exception>
        public static void SerializeFile(string path, object value, JsonSerializeOptions options)
        {
            // FileMode.Create overwrites an existing file or creates a new one, and
            // FileShare.ReadWrite lets other handles read and write the file meanwhile. The stream
            // is closed even if serialization throws, which can leave a partial file.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                Serialize(fs, value, options);
        }

        /// <summary>
        /// 将对象序列化为Json字符串。
        /// </summary>
        /// <param name="value">要序列化的对象。</param>
        /// <returns>序列化后的Json字符串。</returns>
        /// <exception cref="SystemException">系统错误。</exception>
        public static string Serialize(object value)
        {
            return Serialize(value, null);
        }

        /// <summary>
        /// 使用指定序列化选项将对象序列化为Json字符串。
        /// </summary>
        /// <param name="value">要序列化的对象。</param>
        /// <param name="options">序列化选项。</param>
        /// <returns>转换后的Json字符串。</returns>
        /// <exception cref="SystemException">系统错误。</exception>
        public static string Serialize(object value, JsonSerializeOptions options)
        {
            IDefinedTypeList additionTypes;
            JsonSerializeInfo info = CreateSerializeInfo(options, out additionTypes);
            // Same pipeline as the stream overload, except that the info returns the text instead
            // of writing it to a stream.
            return info.Serialize(value, additionTypes);
        }

        #endregion

        #region Deserialize

        #region 按流

        /// <summary>
        /// 将Json字符串解析为对象。
        /// </summary>
        /// <param name="srcStream">要解析的Json数据所在的流。</param>
        /// <returns>转换后的对象。</returns>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static object Deserialize(Stream srcStream)
        {
            return Deserialize(srcStream, null);
        }

        /// <summary>
        /// 使用指定反序列化选项将Json字符串解析为对象。
        /// </summary>
        /// <param name="srcStream">要解析的Json数据所在的流。</param>
        /// <param name="options">反序列化选项。</param>
        /// <returns>反序列化后的对象。</returns>
        /// <exception cref="JsonSerializeException">json解析错误。</exception>
        public static object Deserialize(Stream srcStream, JsonSerializeOptions options)
        {
            Type defaultType;
            IJsonObjectCreator creator;
            IDefinedTypeList additionTypes;
            JsonSerializeInfo info = CreateSerializeInfo(options, out defaultType, out creator, out additionTypes);
            // Unlike serialization, deserialization also uses the options' default type and object
            // creator to decide what to build.
            return info.Deserialize(srcStream, defaultType, creator, additionTypes);
        }

        /// <summary>
        /// 将Json字符串解析为对象。
        /// </summary>
        /// <param name="srcStream">要解析的Json数据所在的流。</param>
        /// <returns>转换后的对象的类型。</returns>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static T Deserialize<T>(Stream srcStream)
        {
            return Deserialize<T>(srcStream, null);
        }

        /// <summary>
        /// 使用指定序列化选项将Json字符串解析为对象。
        /// </summary>
        /// <param name="srcStream">要解析的Json数据所在的流。</param>
        /// <param name="options">反序列化选项。</param>
        /// <returns>反序列化后的对象。</returns>
        /// <exception cref="JsonSerializeException">json解析错误。</exception>
        public static T Deserialize<T>(Stream srcStream, JsonSerializeOptions options)
        {
            // A null options argument is replaced with a new object, while a caller-supplied one
            // has its DefaultType overwritten and left set after the call.
            if (options == null)
                options = new JsonSerializeOptions();
            options.DefaultType = typeof(T);
            // The cast throws if the parsed result is not a T, and a null result for a value type
            // T fails as well.
            return (T)Deserialize(srcStream, options);
        }

        #endregion

        #region 按文件

        /// <summary>
        /// 将Json文件解析为对象。
        /// </summary>
        /// <param name="path">要解析的Json文件的路径。</param>
        /// <returns>转换后的对象的类型。</returns>
        /// <exception cref="System.IO.FileNotFoundException">文件不存在。</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">目录不存在。</exception>
        /// <exception cref="System.IO.IOException">发生一般性I/O错误。</exception>
        /// <exception cref="System.UnauthorizedAccessException">无权限对该文件进行读操作。</exception>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static object DeserializeFile(string path)
        {
            return DeserializeFile(path, null);
        }

        /// <summary>
        /// 使用指定序列化选项将Json文件解析为对象。
        /// </summary>
        /// <param name="path">要解析的Json文件的路径。</param>
        /// <param name="options">反序列化选项。</param>
        /// <returns>反序列化后的对象。</returns>
        /// <exception cref="System.IO.FileNotFoundException">文件不存在。</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">目录不存在。</exception>
        /// <exception cref="System.IO.IOException">发生一般性I/O错误。</exception>
        /// <exception cref="System.UnauthorizedAccessException">无权限对该文件进行读操作。</exception>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static object DeserializeFile(string path, JsonSerializeOptions options)
        {
            // FileMode.Open requires an existing file, and the stream is disposed after parsing,
            // including when parsing throws.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return Deserialize(fs, options);
        }

        #endregion

        #region 按字符串

        /// <summary>
        /// 将Json字符串解析为对象。
        /// </summary>
        /// <param name="src">要解析的Json字符串。</param>
        /// <returns>转换后的对象的类型。</returns>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static object Deserialize(string src)
        {
            return Deserialize(src, null);
        }

        /// <summary>
        /// 使用指定序列化选项将Json字符串解析为对象。
        /// </summary>
        /// <param name="src">要解析的Json字符串。</param>
        /// <param name="options">反序列化选项。</param>
        /// <returns>反序列化后的对象。</returns>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static object Deserialize(string src, JsonSerializeOptions options)
        {
            Type defaultType;
            IDefinedTypeList additionTypes;
            IJsonObjectCreator creator;
            JsonSerializeInfo info = CreateSerializeInfo(options, out defaultType, out creator, out additionTypes);
            // Same steps as the stream overload, with the text parsed directly.
            return info.Deserialize(src, defaultType, creator, additionTypes);
        }

        /// <summary>
        /// 将Json字符串解析为对象。
        /// </summary>
        /// <param name="src">要解析的Json字符串。</param>
        /// <returns>转换后的对象的类型。</returns>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static T Deserialize<T>(string src, JsonSerializeOptions options)
        {
            // As in the stream version, the caller's options keep DefaultType set to T afterwards.
            if (options == null)
                options = new JsonSerializeOptions();
            options.DefaultType = typeof(T);
            return (T)Deserialize(src, options);
        }

        /// <summary>
        /// 将Json字符串解析为对象。
        /// </summary>
        /// <param name="src">要解析的Json字符串。</param>
        /// <returns>转换后的对象的类型。</returns>
        /// <exception cref="JsonSerializeException">Json解析错误。</exception>
        public static T Deserialize<T>(string src)
        {
            return Deserialize<T>(src, null);
        }

        #endregion

        #region 按数组

        // 将Json字符串解析为不同类型对象组成的数组。
        // @srcStream: 要解析的Json数据所在的流
        // @elementTypes: 每个数组元素对应的类型
        // @elementCreators: 创建每个数组元素的创建者
        // Return: 解析后的数组
        // Exception: JsonException
        public static object[] DeserializeToArray(Stream srcStream, Type[] elementTypes, IJsonObjectCreator[] elementCreators)
        {
            return DeserializeToArray(srcStream, elementTypes, elementCreators, null);
        }

        // 将Json字符串解析为不同类型对象组成的数组。
        // @srcStream: 要解析的Json数据所在的流
        // @elementTypes: 每个数组元素对应的类型
        // @elementCreators: 创建每个数组元素的创建者
        // @additionTypes: 附加的可识别类型表
        // Return: 解析后的数组
        // Exception: JsonException
        public static object[] DeserializeToArray(Stream srcStream, Type[] elementTypes, IJsonObjectCreator[] elementCreators, IDefinedTypeList additionTypes)
        {
            // Private options ensure that only the extra type list and a JsonArrayCreator reach
            // the parser. No default type is set, and the flags keep a new options object's
            // initial value.
            JsonSerializeOptions options = new JsonSerializeOptions();
            options.AdditionTypes = additionTypes;
            // The creator hands out elementTypes[i] and elementCreators[i] for each array
            // position, and positions beyond either table keep the values the parser passed in.
            options.ObjectCreator = new JsonArrayCreator(elementTypes, elementCreators);
            // as returns null instead of throwing when the parsed root is not an object array.
            return Deserialize(srcStream, options) as object[];
        }

        #endregion

        #endregion

        #endregion

        #region 其它

        public static JsonObject ConvertFromRow(DataRow row)
        {
            // Each column of the row's table becomes a key. DBNull cells are copied as DBNull, not
            // null, and keys match case-insensitively through JsonObject's comparer.
            JsonObject obj = new JsonObject();
            foreach (DataColumn col in row.Table.Columns)
                obj[col.ColumnName] = row[col];
            return obj;
        }

        public static void FillToRow(JsonObject src, DataRow row)
        {
            // A Proposed version exists only while the row is already being edited. In that case
            // the caller's edit is joined and left open; otherwise this method opens and commits
            // its own edit.
            bool isEdit = row.HasVersion(DataRowVersion.Proposed);
            if (!isEdit)
                row.BeginEdit();
            foreach (DataColumn col in row.Table.Columns)
            {
                object val;
                // The lookup is case-insensitive because of the JsonObject comparer, and columns
                // absent from src keep their current value.
                if (src.TryGetValue(col.ColumnName, out val))
                    row[col] = (val != null) && (val != DBNull.Value) ? ConvertValue(val, col.DataType) : DBNull.Value;
            }
            if (!isEdit)
                row.EndEdit();
        }

        // @source: 被转换对象
        // @destType: 转换的目标类型
        public static object ConvertValue(object source, Type destType)
        {
            IDefinedTypeList additionTypes;
            // Conversion uses a fresh info with default settings and the shared registry; no
            // options can be supplied here.
            JsonSerializeInfo info = CreateSerializeInfo(null, out additionTypes);
            return info.ConvertValue(source, destType);
        }

        public static T ConvertValue<T>(object source)
        {
            IDefinedTypeList additionTypes;
            JsonSerializeInfo info = CreateSerializeInfo(null, out additionTypes);
            return info.ConvertValue<T>(source);
        }

        public static void AddDefinedTypes(params Type[] types)
        {
          // Registers types in the process-wide registry that every later call uses, whatever
          // options are passed.
          definedTypes.AddTypes(types);
        }

        #endregion

        #region 字段

        /// <summary>
        /// Created once for the class and handed to every JsonSerializeInfo built here.
        /// </summary>
        private static IDefinedTypeList definedTypes = new SafeDefinedTypeList(); // 已识别的类型集合

        #endregion
    }

}
