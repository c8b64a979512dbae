/*
 * Option holders for serializer calls. MultiStateInfo keeps one unnamed state value plus a lazily
 * created table of named states with case-insensitive names, and it can pass them to another
 * instance by sharing or copying. JsonSerializeOptions adds the flags, extra type list, default
 * result type and object creator, which JsonSerializer reads through CheckInitOptions before each
 * call.
 */
using System;
using System.Collections.Generic;

namespace BelteNia.Comm.Serialize
{
    #region MultiStateInfo

    public class MultiStateInfo
    {
        #region 字段

        private object state;
        /// <summary>
        /// Stays null until the first non-null named value is set.
        /// </summary>
        private Dictionary<string, object> stateDic;

        #endregion

        #region 属性

        public object State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        public object this[string name]
        {
            get
            {
                // A null name addresses the unnamed State, so this[null] and State are the same
                // slot.
                if (name == null)
                    return this.state;
                object result;
                // Unknown names and a missing table both read as null, just as a removed name
                // does, since null values are never stored.
                if ((this.stateDic == null) || !this.stateDic.TryGetValue(name, out result))
                    return null;
                return result;
            }
            set
            {
                if (name == null)
                {
                    this.state = value;
                    return;
                }
                // Assigning null removes the name instead of storing null: this["Key"] = 1
                // followed by this["key"] = null leaves no entry.
                if (value == null)
                {
                    if (this.stateDic != null)
                        this.stateDic.Remove(name);
                }
                else
                {
                    if (this.stateDic == null)
                        this.stateDic = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    this.stateDic[name] = value;
                }
            }
        }

        #endregion

        #region 方法

        public void CopyTo(MultiStateInfo info, bool copyValue)
        {
            // The target's previous named states are always replaced. Copying happens only when
            // copyValue is true and the source has a table; otherwise both objects share one
            // dictionary or both hold none.
            info.state = this.state;
            if (copyValue && (this.stateDic != null))
            {
                // This is a shallow copy: only the table is new, and the stored values themselves
                // are shared.
                info.stateDic = new Dictionary<string, object>(this.stateDic.Count, StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, object> pair in this.stateDic)
                    info.stateDic[pair.Key] = pair.Value;
            }
            else
                info.stateDic = this.stateDic;
        }

        #endregion

    }

    #endregion

    #region JsonSerializeOptions

    public class JsonSerializeOptions : MultiStateInfo
    {
        #region 字段

        internal const string CT_DefaultTypes = "DefaultTypes";

        private IDefinedTypeList additionTypes;
        private JsonSerializeFlag flag;
        private Type defaultType;
        private IJsonObjectCreator objectCreator;

        #endregion

        #region 内部静态方法

        internal static void CheckInitOptions(JsonSerializeOptions options, out JsonSerializeFlag flag, out IDefinedTypeList additionTypes, out Type defaultType, out IJsonObjectCreator creator)
        {
            // Null options map to JsonSerializeFlag.Default with no extra types, default type or
            // creator.
            if (options == null)
            {
                flag = JsonSerializeFlag.Default;
                additionTypes = null;
                defaultType = null;
                creator = null;
            }
            else
            {
                flag = options.Flags;
                additionTypes = options.AdditionTypes;
                defaultType = options.DefaultType;
                creator = options.objectCreator;
            }
        }

        #endregion

        #region 属性

        public IDefinedTypeList AdditionTypes
        {
            get
            {
                return this.additionTypes;
            }
            set
            {
                this.additionTypes = value;
            }
        }

        public JsonSerializeFlag Flags
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }

        /// <summary>
        /// Deserialize&lt;T&gt; overwrites this with typeof(T) on the options object it receives.
        /// </summary>
        public Type DefaultType
        {
            get
            {
                return this.defaultType;
            }
            set
            {
                this.defaultType = value;
            }
        }

        /// <summary>
        /// JsonSerializer's serialization paths discard this, and DeserializeToArray fills it with
        /// a JsonArrayCreator.
        /// </summary>
        public IJsonObjectCreator ObjectCreator
        {
            get
            {
                return this.objectCreator;
            }
            set
            {
                this.objectCreator = value;
            }
        }

        #endregion

    }

    #endregion
}
