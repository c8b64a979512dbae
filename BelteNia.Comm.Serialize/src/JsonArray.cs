/*
 * Untyped list serving as a Json array: serializing hands out a copy of its elements, and
 * deserializing appends the parsed values.
 */
using System;
using System.Collections.Generic;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// 表示Json数组的类。
    /// </summary>
    public class JsonArray : List<object>, IJsonArray
    {

        #region 方法 - IJsonArray 实现

        Type IJsonArray.GetElementType(IJsonArrayInfo info, int index)
        {
            // No type hint is given, so elements keep the parser's types.
            return null;
        }

        void IJsonArray.GetElementValues(IJsonArrayInfo info)
        {
            info.Values = this.ToArray();
        }

        void IJsonArray.SetElementValues(IJsonArrayInfo info)
        {
            this.AddRange(info.Values);
        }

        #endregion

    }
}
