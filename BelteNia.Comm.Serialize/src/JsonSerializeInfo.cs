/*
 * Serializes objects to JSON text and parses JSON text back into objects. Beyond plain JSON it
 * handles comments, single quotes, bare names, typed number suffixes, packed dates and
 * TypeName.Member enum tokens. Writing runs through WriteValue, which dispatches to WriteObject,
 * WriteArray, WriteString, WriteNumber and WriteDateTime. Reading runs through ReadValue, which
 * picks ReadObject, ReadArray, ReadString, ReadNumber or ReadEnum by the first character, over a
 * DeserializeHelper fed by a string or a stream. Objects and arrays exchange their contents with
 * this instance through the valueDic and arrayValues fields, reached by IJsonObject and IJsonArray
 * callbacks via the IJsonObjectInfo and IJsonArrayInfo members; each nested read or write saves
 * and restores these fields and parent around its work. Reflected property maps are cached per
 * type in a static dictionary under a reader-writer lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Globalization;
using System.Text;
using System.Threading;
using System.IO;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// Flags and the type registry are fixed at construction, while valueDic, arrayValues, parent
    /// and indent are rewritten during every call, so calls that overlap on one instance would
    /// share that working state.
    /// </summary>
    internal sealed class JsonSerializeInfo : MultiStateInfo, IJsonObjectInfo, IJsonSerailizeInfo, IEnumerable, IEnumerable<KeyValuePair<string, object>>, IJsonArrayInfo
    {
        /// <summary>
        /// Minimal TextWriter over a StringBuilder that starts at 256 chars, used by the string
        /// overload of Serialize. Other TextWriter members such as WriteLine reach the builder
        /// through these Write overrides via the base class. It hides System.IO.StringWriter inside
        /// this class.
        /// </summary>
        private class StringWriter : TextWriter
        {
            private StringBuilder builder;

            public StringWriter()
            {
                builder = new StringBuilder(256);
            }

            public override void Write(char value)
            {
                builder.Append(value);
            }

            public override void Write(char[] buffer, int index, int count)
            {
                builder.Append(buffer, index, count);
            }

            public override void Write(string value)
            {
                builder.Append(value);
            }

            /// <summary>
            /// Reports UTF-16; the text never leaves memory, so this only matters to callers that
            /// ask for it.
            /// </summary>
            public override Encoding Encoding { get { return Encoding.Unicode; } }

            public override string ToString()
            {
                return builder.ToString();
            }

        }

        /// <summary>
        /// Bounds used by ReadNumber to pick int or long for whole numbers read without a target
        /// type; the comparison is strict, so exactly 2147483647 comes back as a long.
        /// </summary>
        private const decimal MAX_INT = 2147483647;
        private const decimal MAX_LONG = 9223372036854775807;
        /// <summary>
        /// Whitespace that the readers skip between tokens.
        /// </summary>
        private const char CT_CH_SPACE = ' ';
        private const char CT_CH_CR = '\r';
        private const char CT_CH_LF = '\n';
        private const char CT_CH_TAB = '\t';
        /// <summary>
        /// Non-public properties are included, and a private getter or setter still counts when
        /// GetJsonProperties checks CanRead and CanWrite.
        /// </summary>
        private const BindingFlags propFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.SetProperty;
        /// <summary>
        /// Lets CreateInstance use non-public parameterless constructors.
        /// </summary>
        private const BindingFlags instFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance;
        /// <summary>
        /// Cache from a type to its JSON name to property map, shared by all instances, filled
        /// lazily by GetPropertyInfos and guarded by typeLock.
        /// </summary>
        private static Dictionary<Type, StringDictionary<JsonFieldAttribute>> typeDic = new Dictionary<Type, StringDictionary<JsonFieldAttribute>>();
        private static ReaderWriterLock typeLock = new ReaderWriterLock();
        /// <summary>
        /// Tested by the writers for WriteValueType, UseIndent, EscapeSpecialChar, WriteClassType
        /// and IgnoreQuoteName.
        /// </summary>
        private JsonSerializeFlag serializeFlag;
        /// <summary>
        /// Registry for type strings and proxy types, consulted after the per-call additions list;
        /// it may be null and every lookup checks for that.
        /// </summary>
        private IDefinedTypeList definedTypes;
        /// <summary>
        /// Name to value map of the object currently being written or filled. WriteObject,
        /// ReadObject and ConvertValue install their own map and put the previous one back, so a
        /// nested object never sees the outer map.
        /// </summary>
        private Dictionary<string, object> valueDic;
        /// <summary>
        /// Element exchange buffer: IJsonArray.GetElementValues leaves elements here and
        /// SetElementValues takes them from here, both through IJsonArrayInfo.Values.
        /// </summary>
        private object[] arrayValues;
        /// <summary>
        /// Object or array being filled while one of its nested values is read, exposed as
        /// IJsonSerailizeInfo.Parent.
        /// </summary>
        private object parent;
        /// <summary>
        /// Nesting depth for pretty printing; it only moves when UseIndent is set, so otherwise it
        /// stays 0 and WriteIndent writes nothing.
        /// </summary>
        private int indent;

        private enum StateFlag : byte
        {
            None,
            Object,
            Array,
            SingleQuote,
            DoubleQuote,
            AttrName,
            AttrValue
        }


        public JsonSerializeInfo(JsonSerializeFlag flag, IDefinedTypeList definedTypes)
        {
            serializeFlag = flag;
            this.definedTypes = definedTypes;
        }

        /// <summary>
        /// The StreamWriter keeps its default encoding and is flushed but not disposed, so the
        /// stream stays open. The flush sits in finally, so text already written reaches the stream
        /// even when writing throws.
        /// </summary>
        public void Serialize(Stream destStream, object value, IDefinedTypeList additionTypes)
        {
            StreamWriter writer = new StreamWriter(destStream);
            try
            {
                WriteValue(writer, value, additionTypes);
            }
            finally
            {
                writer.Flush();
            }
        }

        /// <summary>
        /// Builds the whole text in memory; additionTypes is consulted before definedTypes for type
        /// strings and proxies.
        /// </summary>
        public string Serialize(object value, IDefinedTypeList additionTypes)
        {
            StringWriter writer = new StringWriter();
            WriteValue(writer, value, additionTypes);
            return writer.ToString();
        }

        /// <summary>
        /// Cursor over the input with a pending token window: bufferFirst is where the current
        /// token starts and bufferOffset is the next char to read. Readers advance with NextChar,
        /// then commit with AcceptOffset or rewind with CancelOffset. ReadCurrentString(begin, end)
        /// slices from bufferFirst + begin to bufferOffset + end, so after reading "abc" with both
        /// quotes from the window start, ReadCurrentString(1, -1) yields abc.
        /// </summary>
        private abstract class DeserializeHelper
        {
            protected int bufferFirst;
            protected int bufferOffset;

            public abstract bool NextChar(out char ch);

            public abstract string ReadCurrentString(int beginOffset, int endOffset);

            /// <summary>
            /// Commits everything read so far: the next token starts at the cursor.
            /// </summary>
            public void AcceptOffset()
            {
                bufferFirst = bufferOffset;
            }

            /// <summary>
            /// Moves the cursor by increment and then commits. AcceptOffset(-1) gives back the last
            /// char read, which becomes both the next char and the start of the next token.
            /// </summary>
            public void AcceptOffset(int increment)
            {
                bufferOffset += increment;
                bufferFirst = bufferOffset;
            }

            /// <summary>
            /// Rewinds to the token start so the token can be read again from its first char.
            /// </summary>
            public void CancelOffset()
            {
                bufferOffset = bufferFirst;
            }
        }

        /// <summary>
        /// Reads a stream through a 1024-char buffer while keeping the whole pending token
        /// addressable. Normally one buffer is used and compacted. When a token fills the entire
        /// buffer it switches to a list of 1024-char chunks, where positions count from the start
        /// of chunk 0, so position p lives in chunk p / 1024 at offset p % 1024.
        /// </summary>
        private class StreamDeserializeHelper : DeserializeHelper
        {
            private StreamReader reader;
            private char[][] bufferList;
            private char[] buffer;
            private const int BUFSIZE = 1024;
            /// <summary>
            /// Position of the last valid char buffered so far; -1 means nothing is buffered.
            /// </summary>
            private int bufferLast = -1;

            public StreamDeserializeHelper(StreamReader reader)
            {
                this.reader = reader;
                buffer = new char[BUFSIZE];
            }

            /// <summary>
            /// Refills only when the cursor has passed bufferLast; at end of input it returns false
            /// with '\0' and leaves the positions unchanged.
            /// </summary>
            public override bool NextChar(out char ch)
            {
                if (buffer == null)
                {
                    if (bufferOffset > bufferLast)
                    {
                        // ci is the chunk holding the last valid char, e.g. bufferLast 1500 gives
                        // chunk 1.
                        int ci = bufferLast / BUFSIZE;
                        // Nothing is pending, so every chunk but the last is dropped and reading
                        // goes back to single-buffer mode with an empty window.
                        if (bufferFirst > bufferLast)
                        {
                            buffer = bufferList[ci];
                            bufferList = null;
                            bufferOffset = bufferFirst = 0;
                            bufferLast = -1;
                            return NextChar(out ch);
                        }
                        else if (bufferLast - bufferFirst + 16 < BUFSIZE && bufferFirst / BUFSIZE == ci)
                        {
                            // The pending span plus 16 spare chars fits in one buffer and starts
                            // in the last chunk. That chunk becomes the single buffer again with
                            // positions rebased to its start, and the next call compacts it.
                            buffer = bufferList[ci];
                            bufferList = null;
                            int startOffset = ci * BUFSIZE;
                            bufferFirst -= startOffset;
                            bufferOffset -= startOffset;
                            bufferLast -= startOffset;
                            return NextChar(out ch);
                        }
                        else
                        {
                            // Staying in chunk mode: firstBufferIndex is the number of chunks in
                            // use, and addBuffer says the last chunk is full, so the read needs a
                            // new chunk.
                            int firstBufferIndex = ci + 1;
                            bool addBuffer = (bufferLast + 1) % BUFSIZE == 0;
                            // When the token start lies beyond the first chunk, whole chunks
                            // before it are dropped: references shift left, every position falls
                            // by the same multiple of 1024, and the array of the old chunk 0 is
                            // reused for the next slot. E.g. bufferFirst 2100 gives moveCount 2,
                            // so positions fall by 2048.
                            if (bufferFirst > BUFSIZE)
                            {
                                int moveCount = bufferFirst / BUFSIZE;
                                char[] firstBuffer = bufferList[0];
                                firstBufferIndex -= moveCount;
                                Array.Copy(bufferList, moveCount, bufferList, 0, firstBufferIndex);
                                moveCount *= BUFSIZE;
                                bufferFirst -= moveCount;
                                bufferOffset -= moveCount;
                                bufferLast -= moveCount;
                                bufferList[firstBufferIndex] = firstBuffer;
                            }
                            else if (addBuffer)
                            {
                                // Grows the chunk table by 32 slots, by 128 once more than 1024
                                // chunks are in use, and by 1024 from 10240 on.
                                if (firstBufferIndex >= bufferList.Length)
                                {
                                    int rv = 32;
                                    if (firstBufferIndex > BUFSIZE)
                                    {
                                        if (firstBufferIndex < 10240)
                                        {
                                            rv = 128;
                                        }
                                        else
                                        {
                                            rv = BUFSIZE;
                                        }
                                    }
                                    Array.Resize(ref bufferList, firstBufferIndex + rv);
                                }
                                bufferList[firstBufferIndex] = new char[BUFSIZE];
                            }
                            char[] destBuffer;
                            int first, count;
                            // A full last chunk means a fresh chunk is filled from offset 0.
                            // Otherwise the read fills the rest of the last chunk, e.g. bufferLast
                            // 1500 reads into chunk 1 from offset 477 for up to 547 chars.
                            if (addBuffer)
                            {
                                destBuffer = bufferList[firstBufferIndex];
                                first = 0; count = BUFSIZE;
                            }
                            else
                            {
                                destBuffer = bufferList[firstBufferIndex - 1];
                                first = bufferLast % BUFSIZE + 1;
                                count = BUFSIZE - first;
                            }
                            // Read may return fewer chars than asked; bufferLast only advances by
                            // what arrived.
                            int readCount = reader.Read(destBuffer, first, count);
                            if (readCount == 0)
                            {
                                ch = '\0';
                                return false;
                            }
                            bufferLast += readCount;
                        }
                    }
                }
                else
                {
                    if (bufferOffset > bufferLast)
                    {
                        // Single-buffer mode drops chars before the token start by moving the
                        // pending span to the front and shifting every position by bufferFirst, or
                        // resets the window when nothing is pending.
                        if (bufferFirst > 0)
                        {
                            if (bufferLast >= bufferFirst)
                            {
                                Array.Copy(buffer, bufferFirst, buffer, 0, bufferLast - bufferFirst + 1);
                                bufferLast -= bufferFirst;
                                bufferOffset -= bufferFirst;
                                bufferFirst = 0;
                            }
                            else
                            {
                                bufferOffset = bufferFirst = 0;
                                bufferLast = -1;
                            }
                        }
                        else if (bufferLast == buffer.Length - 1)
                        {
                            // The pending token already fills all 1024 chars, so compacting frees
                            // nothing. The buffer becomes chunk 0 of a 64-slot chunk table and the
                            // call repeats in chunk mode.
                            bufferList = new char[64][];
                            bufferList[0] = buffer;
                            buffer = null;
                            return NextChar(out ch);
                        }
                        // Reads into the free tail after bufferLast.
                        int readCount = reader.Read(buffer, bufferLast + 1, buffer.Length - 1 - bufferLast);
                        if (readCount == 0)
                        {
                            ch = '\0';
                            return false;
                        }
                        bufferLast += readCount;
                    }
                }
                int index, offset;
                // Chunk mode splits the position into chunk index and offset.
                if (buffer == null)
                {
                    index = bufferOffset / BUFSIZE;
                    offset = bufferOffset % BUFSIZE;
                    ch = bufferList[index][offset];
                    bufferOffset++;
                    return true;
                }
                else
                {
                    ch = buffer[bufferOffset++];
                    return true;
                }
            }

            /// <summary>
            /// Slices directly from the single buffer, or copies across chunk boundaries: a slice
            /// at position 1000 of length 100 takes 24 chars from chunk 0 and 76 from chunk 1.
            /// </summary>
            public override string ReadCurrentString(int beginOffset, int endOffset)
            {
                int first = bufferFirst + beginOffset;
                int length = bufferOffset + endOffset - first;
                if (buffer != null)
                {
                    return new String(buffer, first, length);
                }
                char[] destBuffer = new char[length];
                int destOffset = 0;
                int beginIndex = first / BUFSIZE, beginBufferOffset = first % BUFSIZE, copyLength = BUFSIZE - beginBufferOffset;
                while (length > 0)
                {
                    if (copyLength > length) copyLength = length;
                    Array.Copy(bufferList[beginIndex], beginBufferOffset, destBuffer, destOffset, copyLength);
                    destOffset += copyLength;
                    length -= copyLength;
                    beginIndex++;
                    beginBufferOffset = 0;
                    copyLength = BUFSIZE;
                }
                return new string(destBuffer);
            }
        }

        /// <summary>
        /// Reads from an in-memory string. The window indexes the string directly, so nothing is
        /// copied until ReadCurrentString takes a substring.
        /// </summary>
        private class StringDeserializeHelper : DeserializeHelper
        {
            private string value;

            public StringDeserializeHelper(string value)
            {
                this.value = value;
            }

            public override bool NextChar(out char ch)
            {
                if (bufferOffset < value.Length)
                {
                    ch = value[bufferOffset++];
                    return true;
                }
                ch = '\0';
                return false;
            }

            public override string ReadCurrentString(int beginOffset, int endOffset)
            {
                int first = bufferFirst + beginOffset;
                return value.Substring(first, bufferOffset + endOffset - first);
            }
        }

        /// <summary>
        /// The stream is read as UTF-8 without byte-order detection, through a 1024-char reader
        /// that is not disposed. Only the first value is parsed and any text after it is left
        /// unread; empty or blank input gives null.
        /// </summary>
        public object Deserialize(Stream srcStream, Type defaultType, IJsonObjectCreator creator, IDefinedTypeList additionTypes)
        {
            DeserializeHelper helper = new StreamDeserializeHelper(new StreamReader(srcStream, Encoding.UTF8, false, 1024));
            return ReadValue(helper, defaultType, creator, additionTypes);
        }

        /// <summary>
        /// Same parse over a string. ConvertValue also calls this to turn string values into
        /// objects, passing no creator and no additions.
        /// </summary>
        public object Deserialize(string src, Type defaultType, IJsonObjectCreator creator, IDefinedTypeList additionTypes)
        {
            DeserializeHelper helper = new StringDeserializeHelper(src);
            return ReadValue(helper, defaultType, creator, additionTypes);
        }

        /// <summary>
        /// Typed wrapper over ConvertValue(object, Type), used by
        /// IJsonObjectInfo.GetValue&lt;T&gt;.
        /// </summary>
        public T ConvertValue<T>(object value)
        {
            return (T)ConvertValue(value, typeof(T));
        }

        /// <summary>
        /// Returns values already of the target type or a derived type as they are. Primitive
        /// targets go through ConvertNonObjectValue. A dictionary fills a new instance; a string is
        /// parsed as JSON text; lists and arrays are converted element by element. null is returned
        /// when no path applies. A null value gives the target's default; Nullable targets convert
        /// to their underlying type.
        /// </summary>
        public object ConvertValue(object value, Type toType)
        {
            // For value types a null gives Activator's default (0, false and so on); for reference
            // types it gives null. This runs before Nullable unwrapping, so a null converted to
            // int? stays null.
            if (value == null) return toType.IsValueType ? Activator.CreateInstance(toType) : null;
            // From here on, int? is treated as int.
            toType = Nullable.GetUnderlyingType(toType) ?? toType;
            if (value != null && value.GetType().Extends(toType))
            {
                return value;
            }
            // Primitive, string, DateTime, decimal and enum targets have a TypeCode other than
            // Object and go to the helper.
            if (Type.GetTypeCode(toType) != TypeCode.Object)
            {
                return JsonInnerHelper.ConvertNonObjectValue(value, toType);
            }
            // The dictionary becomes the current valueDic, so the new instance's SetPropValues
            // reads its entries through IJsonObjectInfo; the previous map comes back in finally
            // even if filling throws.
            if (value is Dictionary<string, object>)
            {
                Dictionary<string, object> save = valueDic;
                try
                {
                    valueDic = (Dictionary<string, object>)value;
                    object o = CreateInstance(toType);
                    IJsonObject jo = o as IJsonObject;
                    if (jo == null)
                    {
                        jo = new JsonObjectProxy(o);
                    }
                    jo.SetPropValues(this);
                    // A proxy hands back the object it wraps; an IJsonObject is returned itself.
                    return jo is IJsonObjectProxy ? ((IJsonObjectProxy)jo).Instance : jo;
                }
                finally
                {
                    valueDic = save;
                }
            }
            if (value is string)
            {
                // A string is parsed as JSON with toType as the expected type, so the text [1,2]
                // converts to an int[].
                return Deserialize((string)value, toType, null, null);
            }
            // An IJsonArray source publishes its elements into arrayValues; they are taken and the
            // previous arrayValues is put back at once.
            if (value is IJsonArray)
            {
                IJsonArray ja = (IJsonArray)value;
                object[] oldValues = arrayValues;
                ja.GetElementValues(this);
                value = arrayValues;
                arrayValues = oldValues;
            }
            else if (value is IList)
            {
                IList list = (IList)value;
                value = new object[list.Count];
                list.CopyTo((Array)value, 0);
            }
            // The element array becomes arrayValues, each element is converted in place to the
            // type the target reports for its index, and SetElementValues then takes the result.
            // Each recursive ConvertValue restores arrayValues before returning, so the loop keeps
            // writing into this array. When the caller passed an object[] directly, its elements
            // are overwritten in place.
            if (value is object[])
            {
                object[] oldValues = arrayValues;
                try
                {
                    arrayValues = (object[])value;
                    IJsonArray ja = CreateArrayInstance(toType);
                    if (ja != null)
                    {
                        int l = arrayValues.Length;
                        for (int i = 0; i < l; i++)
                        {
                            Type et = ja.GetElementType(this, i);
                            arrayValues[i] = ConvertValue(arrayValues[i], et);
                        }
                        ja.SetElementValues(this);
                        return ja is IJsonArrayProxy ? ((IJsonArrayProxy)ja).Instance : ja;
                    }
                }
                finally
                {
                    arrayValues = oldValues;
                }
            }
            // Reached when the value is none of the handled shapes, such as a plain object
            // converted to an unrelated class.
            return null;
        }

        /// <summary>
        /// Asks the array for its elements with arrayValues cleared, takes them, and restores the
        /// old buffer before writing, so nested arrays written below can reuse the field. With
        /// UseIndent each element gets its own indented line. WriteIndent writes nothing at depth
        /// 0, so a top-level array comes out as [, newline, tab, 1, comma, newline, tab, 2, ] with
        /// the bracket right after the last element.
        /// </summary>
        private void WriteArray(TextWriter writer, IJsonArray jsonArray, IDefinedTypeList additions)
        {
            object oldValues = SaveArrayValues(null);
            jsonArray.GetElementValues(this);
            object[] values = arrayValues;
            RestoreArrayValues(oldValues);
            writer.Write('[');
            UseIndent(true);
            int l = 0;
            if (values != null)
            {
                // The before and after hooks run only when the array produced an element list.
                IJsonFieldsWriter fieldsWriter = jsonArray as IJsonFieldsWriter;
                l = values.Length;
                if (fieldsWriter != null) fieldsWriter.BeforeWriteFields(this);
                for (int i = 0; i < l; i++)
                {
                    if (i > 0)
                    {
                        writer.Write(',');
                    }
                    WriteIndent(writer);
                    WriteValue(writer, values[i], additions);
                }
                if (fieldsWriter != null) fieldsWriter.AfterWriteFields(this);
            }
            UseIndent(false);
            // An empty array is written as [] with no line break.
            if (l > 0) WriteIndent(writer);
            writer.Write(']');
        }

        /// <summary>
        /// Dispatches on the runtime type. Arrays are checked before enums and type codes. An enum
        /// without a registered type string falls through to its underlying integer type code and
        /// ends in WriteNumber, as does everything else the switch does not match, such as numbers
        /// and char.
        /// </summary>
        private void WriteValue(TextWriter writer, object value, IDefinedTypeList additions)
        {
            if (value == null || value is DBNull)
            {
                writer.Write("null");
                return;
            }

            Type type = value.GetType();
            TypeCode typeCode = Type.GetTypeCode(type);

            if (type.IsArray)
            {
                WriteArray(writer, new JsonArrayProxy(value as Array), additions);
                return;
            }

            if (type.IsEnum)
            {
                if (CheckWriteEnum(writer, value, additions))
                {
                    return;
                }
            }

            switch (typeCode)
            {
                case TypeCode.Object:
                    {
                        // A registered proxy replaces the value for writing; a proxy type
                        // extending IJsonArrayProxy turns the value into an array, any other proxy
                        // turns it into an object.
                        Type proxyType = GetProxyType(value.GetType(), additions);
                        if (proxyType != null)
                        {
                            if (proxyType.Extends(typeof(IJsonArrayProxy)))
                            {
                                IJsonArrayProxy arrayProxy = CreateInstance(proxyType) as IJsonArrayProxy;
                                arrayProxy.Instance = value;
                                value = arrayProxy;
                            }
                            else
                            {
                                IJsonObjectProxy objectProxy = CreateInstance(proxyType) as IJsonObjectProxy;
                                objectProxy.Instance = value;
                                value = objectProxy;
                            }
                        }
                        if (value is IJsonArray)
                        {
                            WriteArray(writer, value as IJsonArray, additions);
                            return;
                        }
                        // IJsonObject wins over IList, so a type that is both is written as an
                        // object.
                        if (!(value is IJsonObject) && value is IList)
                        {
                            WriteArray(writer, new JsonListProxy((IList)value), additions);
                            return;
                        }
                        WriteObject(writer, value, additions);
                        return;
                    }
                case TypeCode.String:
                    {
                        WriteString(writer, value as string);
                        return;
                    }
                case TypeCode.Boolean:
                    {
                        writer.Write((bool)value ? "true" : "false");
                        return;
                    }
                case TypeCode.DateTime:
                    {
                        WriteDateTime(writer, (DateTime)value);
                        return;
                    }
            }
            WriteNumber(writer, value);
        }

        /// <summary>
        /// Writes an unquoted TypeString.MemberName token, which ReadValue sends to ReadEnum
        /// because it starts with a letter. It returns false when no type string is registered, so
        /// the enum is written as its number instead; checkExist is false, so this never throws for
        /// an unregistered enum.
        /// </summary>
        private bool CheckWriteEnum(TextWriter writer, object value, IDefinedTypeList additions)
        {
            Type type = value.GetType();
            string typeString = GetTypeString(type, additions, false);
            if (!string.IsNullOrEmpty(typeString))
            {
                writer.Write(string.Format("{0}.{1}", typeString, Enum.GetName(type, value)));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the invariant culture so the decimal point is always '.'. Enums are written as
        /// their numeric value and a char as its code, so 'A' becomes 65.
        /// </summary>
        private void WriteNumber(TextWriter writer, object value)
        {
            if (value.GetType().IsEnum)
            {
                writer.Write((value as Enum).ToString("d"));
            }
            else if (value is char)
            {
                writer.Write(((int)(char)value).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                string text = value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                // ReadNumber has no exponent support, so a float or double printed as, for
                // example, 1E-05 is rewritten through decimal as 0.00001. Values at or beyond
                // decimal's range keep the exponent.
                if ((value is double || value is float) && text.IndexOf('E') >= 0 && Math.Abs(Convert.ToDouble(value)) < (double)decimal.MaxValue)
                {
                    text = ((decimal)Convert.ToDouble(value)).ToString(CultureInfo.InvariantCulture);
                }
                writer.Write(text);
            }
            // With WriteValueType a one-letter suffix records the type, so 5 held as an Int64 is
            // written 5L. ReadNumber maps it back when no target type is given. Signed and
            // unsigned types share a letter, so a ushort comes back as a short.
            if ((serializeFlag & JsonSerializeFlag.WriteValueType) == JsonSerializeFlag.WriteValueType)
            {
                switch (Type.GetTypeCode(value.GetType()))
                {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                        writer.Write('B');
                        break;
                    case TypeCode.Char:
                        writer.Write('C');
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        writer.Write('S');
                        break;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                        writer.Write('I');
                        break;
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        writer.Write('L');
                        break;
                    case TypeCode.Single:
                        writer.Write('F');
                        break;
                    case TypeCode.Double:
                        writer.Write('D');
                        break;
                    case TypeCode.Decimal:
                        writer.Write('M');
                        break;
                }
            }
        }

        /// <summary>
        /// Dates are written as a quoted string, or, when WriteValueType is set, as the packed
        /// number of GetDateTime followed by T, which ReadNumber reads back.
        /// </summary>
        private void WriteDateTime(TextWriter writer, DateTime value)
        {
            // Both forms drop milliseconds, and the packed form omits the time part at midnight;
            // see GetDateTime.
            if ((serializeFlag & JsonSerializeFlag.WriteValueType) == JsonSerializeFlag.WriteValueType)
            {
                writer.Write(GetDateTime(value));
                writer.Write('T');
            }
            else
                WriteString(writer, value.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Writes the string in double quotes, escaping quotes and backslashes with a backslash and
        /// CR, LF and tab as \r, \n and \t. Nothing is written per char until the first escape is
        /// needed. Then the unescaped prefix is written and every later char goes out one by one. A
        /// string that needs no escape is written in one call at the end. Other control chars are
        /// written as they are.
        /// </summary>
        private void WriteString(TextWriter writer, string value)
        {
            writer.Write('"');
            try
            {
                bool escaped = false;
                int l = value.Length;
                for (int i = 0; i < l; i++)
                {
                    char ch = value[i];
                    // Escape kinds: 0 none, 1 backslash before the char, 2 \r, 3 \n, 4 \t.
                    int escapeType = 0;// 0无转义 1\ 2\r 3\n 4\t
                    switch (ch)
                    {
                        case '"':
                        case '\\': escapeType = 1; break;
                        case '\r': escapeType = 2; break;
                        case '\n': escapeType = 3; break;
                        case '\t': escapeType = 4; break;
                    }
                    // When EscapeSpecialChar is set, CR, LF and tab are written raw; quotes and
                    // backslashes are still escaped.
                    if (escapeType > 1 && (serializeFlag & JsonSerializeFlag.EscapeSpecialChar) != 0)
                    {
                        escapeType = 0;
                    }
                    if (escapeType > 0)
                    {
                        if (!escaped)
                        {
                            for (int k = 0; k < i; k++)
                            {
                                writer.Write(value[k]);
                            }
                        }
                        switch (escapeType)
                        {
                            case 1:
                                writer.Write('\\');
                                writer.Write(ch);
                                break;
                            case 2:
                                writer.Write("\\r");
                                break;
                            case 3:
                                writer.Write("\\n");
                                break;
                            case 4:
                                writer.Write("\\t");
                                break;
                        }
                        escaped = true;
                    }
                    else if (escaped)
                    {
                        writer.Write(ch);
                    }
                }
                if (!escaped) writer.Write(value);
            }
            finally
            {
                // The closing quote is written even when writing throws partway.
                writer.Write('"');
            }
        }

        /// <summary>
        /// Changes depth only when UseIndent is set; the writers pair every call with true with one
        /// with false.
        /// </summary>
        private void UseIndent(bool use)
        {
            if ((serializeFlag & JsonSerializeFlag.UseIndent) == JsonSerializeFlag.UseIndent)
            {
                if (use)
                {
                    indent++;
                }
                else
                {
                    indent--;
                }
            }
        }

        /// <summary>
        /// Starts a new line and indents one tab per level; at depth 0 it writes nothing.
        /// </summary>
        private void WriteIndent(TextWriter writer)
        {
            if (indent > 0)
            {
                writer.WriteLine();
                for (int i = 0; i < indent; i++)
                {
                    writer.Write('\t');
                }
            }
        }

        /// <summary>
        /// Writes {, an optional class member, then the pairs collected into a fresh valueDic, then
        /// }. The previous valueDic is saved and restored in finally, so nested WriteValue calls
        /// inside the loop leave the map being enumerated alone. With UseIndent the closing brace
        /// gets its own line only when more than one member was written and the object is nested.
        /// </summary>
        private void WriteObject(TextWriter writer, object value, IDefinedTypeList additions)
        {
            Dictionary<string, object> oldValues = valueDic;
            writer.Write('{');
            UseIndent(true);
            int memberCount = 0;
            try
            {
                // With WriteClassType, every object except a JsonObject starts with a class member
                // naming its runtime type, which is the proxy type when a proxy replaced the
                // value. GetTypeString is called with checkExist true, so an unregistered type
                // throws here.
                if (!(value is JsonObject) && (serializeFlag & JsonSerializeFlag.WriteClassType) == JsonSerializeFlag.WriteClassType)
                {
                    WriteIndent(writer);
                    WriteAttrName(writer, "class");
                    writer.Write(':');
                    WriteString(writer, GetTypeString(value.GetType(), additions, true));
                    memberCount++;
                }
                // Cleared so the object's GetPropValues or the reflection path builds a new map
                // through AddValue; when nothing is added, only the braces (and any class member)
                // are written.
                valueDic = null;
                if (value is IJsonObject)
                {
                    ((IJsonObject)value).GetPropValues(this);
                }
                else
                {
                    ((IJsonObjectInfo)this).GetProperties(value, new string[0]);
                }
                if (valueDic != null)
                {
                    IJsonFieldsWriter fieldsWriter = value as IJsonFieldsWriter;
                    if (fieldsWriter != null) fieldsWriter.BeforeWriteFields(this);
                    foreach (KeyValuePair<string, object> pair in valueDic)
                    {
                        if (memberCount > 0)
                        {
                            writer.Write(',');
                        }
                        WriteIndent(writer);
                        WriteAttrName(writer, pair.Key);
                        writer.Write(':');
                        WriteValue(writer, pair.Value, additions);
                        memberCount++;
                    }
                    if (fieldsWriter != null) fieldsWriter.AfterWriteFields(this);
                }
            }
            finally
            {
                UseIndent(false);
                if (memberCount > 1) WriteIndent(writer);
                writer.Write('}');
                valueDic = oldValues;
            }
        }

        /// <summary>
        /// Names are written without escaping. With IgnoreQuoteName they are written bare, and
        /// ReadAttrName reads bare names back only when they use ASCII letters, digits, '_' and
        /// '-'.
        /// </summary>
        private void WriteAttrName(TextWriter writer, string attrName)
        {
            bool useQuotes = (serializeFlag & JsonSerializeFlag.IgnoreQuoteName) == 0;
            if (useQuotes) writer.Write('"');
            writer.Write(attrName);
            if (useQuotes) writer.Write('"');
        }

        /// <summary>
        /// Swaps arrayValues; the returned old value goes to RestoreArrayValues once the exchange
        /// is done.
        /// </summary>
        private object SaveArrayValues(object[] newValues)
        {
            object oldValues = arrayValues;
            arrayValues = newValues;
            return oldValues;
        }

        private void RestoreArrayValues(object oldValues)
        {
            arrayValues = (object[])oldValues;
        }

        /// <summary>
        /// Reads [ ... ] into a target chosen in this order: a creator from the caller or from
        /// additions for the type, then CreateArrayInstance, which gives a plain proxy when no type
        /// is known. Elements go into an object[] of 32 slots that grows by 16 at a time. It is
        /// trimmed at the end and handed to SetElementValues through arrayValues, and the proxy's
        /// wrapped instance is returned.
        /// </summary>
        private object ReadArray(DeserializeHelper helper, Type type, IJsonObjectCreator creator, IDefinedTypeList additions)
        {
            IJsonArray ja = null;
            if (type != null && creator == null && additions != null)
            {
                creator = additions.GetObjectCreator(type);
            }
            if (creator != null)
            {
                ja = creator.CreateArray(type);
            }
            if (ja == null)
            {
                ja = CreateArrayInstance(type);
            }
            object[] values = null;
            int count = 0;
            char ch;
            bool valueFirst = true;
            while (helper.NextChar(out ch))
            {
                // Chars before the opening bracket are passed over; ReadValue has already given
                // the bracket back, so it is normally the first char.
                if (values == null)
                {
                    if (ch == '[')
                    {
                        values = new object[32];
                    }
                }
                else
                {
                    switch (ch)
                    {
                        case CT_CH_SPACE:
                        case CT_CH_CR:
                        case CT_CH_LF:
                        case CT_CH_TAB:
                            break;
                        // A comma before any element or right after another comma throws; a comma
                        // right before ] is accepted.
                        case ',':
                            if (valueFirst)
                            {
                                throw new JsonSerializeException(false, "读取到错误的字符：,");
                            }
                            valueFirst = true;
                            break;
                        case ']':
                            helper.AcceptOffset();
                            goto exit1;
                        default:
                            // Gives back the element's first char so ReadValue sees the whole
                            // element.
                            helper.AcceptOffset(-1);
                            if (values.Length == count)
                            {
                                Array.Resize(ref values, count + 16);
                            }
                            // Element type and creator come first from the array's creator, then
                            // from the array itself.
                            IJsonObjectCreator elementCreator = null;
                            Type elementType = null;
                            if (creator != null)
                            {
                                creator.GetElementCreator(count, ref elementCreator, ref elementType);
                            }
                            if (elementType == null)
                            {
                                elementType = ja.GetElementType(this, count);
                            }
                            if (elementCreator == null && ja is IJsonElementCreatorSupport)
                            {
                                elementCreator = ((IJsonElementCreatorSupport)ja).GetElementCreator(count);
                            }
                            // The array being filled is the Parent seen while the element is read,
                            // and the previous parent comes back afterwards.
                            object oldParent = SaveParent(ja);
                            values[count] = ReadValue(helper, elementType, elementCreator, additions);
                            RestoreParent(oldParent);
                            count++;
                            valueFirst = false;
                            break;
                    }
                }
            }
        // End of input without ] also lands here and keeps the elements read so far.
        exit1:
            if (values != null && values.Length != count)
            {
                Array.Resize(ref values, count);
            }
            object oldValues = SaveArrayValues(values);
            ja.SetElementValues(this);
            RestoreArrayValues(oldValues);
            return ja is IJsonArrayProxy ? ((IJsonArrayProxy)ja).Instance : ja;
        }

        /// <summary>
        /// Skips whitespace and comments and gives back the first other char, making it the start
        /// of the next token; at end of input nothing is given back. A '/' that is not followed by
        /// '*' or '/' throws.
        /// </summary>
        private void SkipSpace(DeserializeHelper helper)
        {
            char ch;
            bool success = false;
            while (success = helper.NextChar(out ch))
            {
                switch (ch)
                {
                    case CT_CH_SPACE:
                    case CT_CH_CR:
                    case CT_CH_LF:
                    case CT_CH_TAB:
                        break;
                    default:
                        if (ch == '/')
                        {
                            CheckSkipComment(helper, ch);
                        }
                        else
                        {
                            goto exit1;
                        }
                        break;
                }
            }
        exit1:
            if (success)
            {
                helper.AcceptOffset(-1);
            }
        }

        /// <summary>
        /// Rewinds to the token start, which callers set on the opening quote, then reads a string
        /// in single or double quotes; the other quote kind is ordinary text inside. Without
        /// escapes the result is sliced straight from the input between the quotes. At the first
        /// backslash a builder is seeded with the text read so far, minus the opening quote and the
        /// backslash, and every later char is appended to it.
        /// </summary>
        private string ReadString(DeserializeHelper helper)
        {
            helper.CancelOffset();
            StringBuilder builder = null;
            int quoteKind = 0;
            char ch;
            while (helper.NextChar(out ch))
            {
                switch (ch)
                {
                    case '"':
                        if (quoteKind == 1)
                        {
                            goto delegateChar;
                        }
                        if (quoteKind == 2)
                        {
                            goto exit1;
                        }
                        quoteKind = 2;
                        break;
                    case '\'':
                        if (quoteKind == 1)
                        {
                            goto exit1;
                        }
                        if (quoteKind == 2)
                        {
                            goto delegateChar;
                        }
                        quoteKind = 1;
                        break;
                    default:
                        if (ch == '\\')
                        {
                            if (builder == null) builder = new StringBuilder(helper.ReadCurrentString(1, -1));
                            if (helper.NextChar(out ch))
                            {
                                switch (ch)
                                {
                                    // \r, \n and \t become control chars; any other escaped char
                                    // is kept as itself, so \" gives " and \\ gives \.
                                    case 'r': builder.Append('\r'); break;
                                    case 'n': builder.Append('\n'); break;
                                    case 't': builder.Append('\t'); break;
                                    default: builder.Append(ch); break;
                                }
                            }
                        }
                        else
                        {
                            goto delegateChar;
                        }
                        break;
                }
                continue;
            delegateChar:
                if (builder != null) builder.Append(ch);
            }
        exit1:
            if (builder != null)
            {
                return builder.ToString();
            }
            string rv = helper.ReadCurrentString(1, -1);
            helper.AcceptOffset();
            return rv;
        }

        /// <summary>
        /// Reads an optional '-', digits and one '.', building a decimal: for 12.34 the digits give
        /// 12, then 0.3 and 0.04 are added. A trailing B, C, S, I, L, F, D or M picks the type when
        /// no target type is given; with a target type the letter is consumed and ignored. T marks
        /// a packed date. Any other char ends the number and is given back.
        /// </summary>
        private object ReadNumber(DeserializeHelper helper, Type type)
        {
            decimal value = 0;
            int dotCount = 0;
            bool negative = false;
            char ch;
            bool success = false;
            while (success = helper.NextChar(out ch))
            {
                switch (ch)
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        {
                            int i = ch - '0';
                            if (dotCount == 0)
                            {
                                value = value * 10 + i;
                            }
                            else
                            {
                                decimal d = i;
                                for (int j = 0; j < dotCount; j++)
                                {
                                    d = d / 10;
                                }
                                value += d;
                                dotCount++;
                            }
                        }
                        break;
                    case '-':
                        // A '-' is accepted only before any non-zero digit; the sign is applied
                        // once at the end.
                        if (value != 0)
                        {
                            throw new JsonSerializeException(false, "读取到错误的字符：-");
                        }
                        negative = true;
                        break;
                    case '.':
                        if (dotCount > 0)
                        {
                            throw new JsonSerializeException(false, "读取到错误的字符：.");
                        }
                        dotCount++;
                        break;
                    case 'B':
                    case 'b':
                        if (type == null)
                        {
                            return negative ? (object)(sbyte)-value : (byte)value;
                        }
                        // With a known target the suffix is consumed, not given back, and the
                        // conversion below uses the target type.
                        success = false;
                        goto exit1;
                    case 'C':
                    case 'c':
                        if (type == null) return (char)value;
                        success = false;
                        goto exit1;
                    case 'S':
                    case 's':
                        if (type == null) return negative ? (short)-value : (short)value;
                        success = false;
                        goto exit1;
                    case 'L':
                    case 'l':
                        if (type == null) return negative ? (long)-value : (long)value;
                        success = false;
                        goto exit1;
                    case 'I':
                    case 'i':
                        if (type == null) return negative ? (int)-value : (int)value;
                        success = false;
                        goto exit1;
                    case 'F':
                    case 'f':
                        if (type == null) return negative ? -(float)value : (float)value;
                        success = false;
                        goto exit1;
                    case 'D':
                    case 'd':
                        if (type == null) return negative ? -(double)value : (double)value;
                        success = false;
                        goto exit1;
                    case 'M':
                    case 'm':
                        if (type == null) return negative ? -value : value;
                        success = false;
                        goto exit1;
                    case 'T':
                    case 't':
                        {
                            // A packed date must be whole and is only read where DateTime or no
                            // type is expected.
                            if ((type != null && type != typeof(DateTime)) || dotCount > 0)
                            {
                                throw new Exception();
                            }
                            helper.AcceptOffset();
                            return GetDateTime((long)value);
                        }
                    default:
                        goto exit1;
                }
            }
        exit1:
            if (success)
            {
                helper.AcceptOffset(-1);
            }
            else
            {
                helper.AcceptOffset();
            }
            // For untyped numbers, any fraction gives decimal, whole values below 2147483647 give
            // int, values below 9223372036854775807 give long, and larger ones stay decimal;
            // 3000000000 comes back as a long.
            if (type == null || type == typeof(object))
            {
                if (dotCount > 0)
                {
                    return negative ? -value : value;
                }
                if (value < MAX_INT)
                {
                    return negative ? -(int)value : (int)value;
                }
                if (value < MAX_LONG)
                {
                    return negative ? -(long)value : (long)value;
                }
                return negative ? -value : value;
            }
            object convertValue;
            // Explicit decimal conversions truncate fractions, so 12.7 read for an int gives 12,
            // and they throw OverflowException when out of range. Enum targets land on their
            // underlying type code here and are then converted by Enum.ToObject; Boolean and other
            // targets throw.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                    convertValue = (byte)value;
                    break;
                case TypeCode.SByte:
                    convertValue = negative ? (sbyte)-value : (sbyte)value;
                    break;
                case TypeCode.Char:
                    convertValue = (char)value;
                    break;
                case TypeCode.Int16:
                    convertValue = negative ? (short)-value : (short)value;
                    break;
                case TypeCode.UInt16:
                    convertValue = (ushort)value;
                    break;
                case TypeCode.Int32:
                    convertValue = negative ? (int)-value : (int)value;
                    break;
                case TypeCode.UInt32:
                    convertValue = (uint)value;
                    break;
                case TypeCode.Int64:
                    convertValue = negative ? (long)-value : (long)value;
                    break;
                case TypeCode.UInt64:
                    convertValue = (ulong)value;
                    break;
                case TypeCode.Single:
                    convertValue = negative ? -(float)value : (float)value;
                    break;
                case TypeCode.Double:
                    convertValue = negative ? -(double)value : (double)value;
                    break;
                case TypeCode.Decimal:
                    convertValue = negative ? -value : value;
                    break;
                case TypeCode.DateTime:
                    convertValue = GetDateTime((long)value);
                    break;
                case TypeCode.String:
                    convertValue = value.ToString();
                    break;
                default:
                    throw new JsonSerializeException(false, "值“{0}”无法转化为类型：{1}", value, type.FullName);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, convertValue);
            }
            return convertValue;
        }

        /// <summary>
        /// Decodes the packed form written by WriteDateTime, reading two digits at a time from the
        /// right: up to 8 digits are yyyyMMdd and up to 14 digits are yyyyMMddHHmmss; longer values
        /// throw. Out-of-range parts such as month 13 make the DateTime constructor throw.
        /// </summary>
        private DateTime GetDateTime(long value)
        {
            if (value <= 99999999)
            {
                int day = (int)(value % 100);
                value /= 100;
                int month = (int)(value % 100);
                value /= 100;
                int year = (int)value;
                return new DateTime(year, month, day);
            }
            else if (value <= 99999999999999)
            {
                int second = (int)(value % 100);
                value /= 100;
                int minute = (int)(value % 100);
                value /= 100;
                int hour = (int)(value % 100);
                value /= 100;
                int day = (int)(value % 100);
                value /= 100;
                int month = (int)(value % 100);
                value /= 100;
                int year = (int)(value % 10000);
                return new DateTime(year, month, day, hour, minute, second);
            }
            throw new JsonSerializeException(false, "错误的时间值：{0}", value);
        }

        /// <summary>
        /// Packs a date as yyyyMMdd, or as yyyyMMddHHmmss when any of hour, minute or second is
        /// non-zero; milliseconds are dropped. Midnight therefore packs to 8 digits and reads back
        /// as the same date at 00:00:00.
        /// </summary>
        private long GetDateTime(DateTime time)
        {
            long r = time.Year * 10000 + time.Month * 100 + time.Day;
            if (time.Hour != 0 || time.Minute != 0 || time.Second != 0)
            {
                r = r * 1000000 + time.Hour * 10000 + time.Minute * 100 + time.Second;
            }
            return r;
        }

        /// <summary>
        /// Chars allowed after a bare true, false, null or undefined; any other char makes
        /// CheckFlag reject the literal.
        /// </summary>
        private bool CheckCharEnd(char ch)
        {
            switch (ch)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                case ',':
                case ']':
                case '}':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Swaps parent; the caller restores the returned value once the nested read is done.
        /// </summary>
        private object SaveParent(object newParent)
        {
            object oldParent = parent;
            parent = newParent;
            return oldParent;
        }

        private void RestoreParent(object oldParent)
        {
            parent = oldParent;
        }

        /// <summary>
        /// Starts an empty map for the object about to be read and returns the outer one for
        /// RestoreObjectValues.
        /// </summary>
        private object SaveObjectValues()
        {
            Dictionary<string, object> oldValues = valueDic;
            valueDic = null;
            return oldValues;
        }

        private void RestoreObjectValues(object oldValues)
        {
            valueDic = oldValues as Dictionary<string, object>;
        }

        /// <summary>
        /// Reads { name : value, ... }. The first member decides the instance: when it is named
        /// class, its string value selects the type; otherwise a registered proxy for the expected
        /// type is used. The instance comes from the creator or CreateInstance, with JsonObject
        /// when no type is known. Each value is read with the property type reported by the creator
        /// or the object and stored with AddValue. At the end SetPropValues copies the map into the
        /// instance and the outer map is restored.
        /// </summary>
        private object ReadObject(DeserializeHelper helper, Type type, IJsonObjectCreator creator, IDefinedTypeList additions)
        {
            SkipSpace(helper);
            char ch;
            if (!helper.NextChar(out ch) || ch != '{')
            {
                throw new JsonSerializeException(false, "读取不到“{”");
            }
            SkipSpace(helper);
            object obj = null;
            object oldValues = SaveObjectValues();
            IJsonObject jo = null;
            if (type != null && creator == null && additions != null)
            {
                creator = additions.GetObjectCreator(type);
            }
            while (helper.NextChar(out ch) && ch != '}')
            {
                // Gives back the first char of the name so ReadAttrName sees it.
                helper.CancelOffset();
                string name = ReadAttrName(helper, true);
                SkipSpace(helper);
                if (!helper.NextChar(out ch) || ch != ':')
                {
                    throw new JsonSerializeException(false, "读取不到“:”");
                }

                if (jo == null)
                {
                    object proto;
                    bool isClassAttr;
                    // class is matched case-sensitively and only as the very first member; later
                    // it is an ordinary value.
                    if (name == "class")//类型定义
                    {
                        proto = ReadValue(helper, typeof(string), null, additions);
                        if (!(proto is string))
                        {
                            throw new JsonSerializeException(false, "attrValue的值（“{0}”）不是字符串", proto);
                        }
                        Type readType = GetTypeFromString(type, proto as string, additions);
                        // The named type must be the expected type, extend it, or be the proxy
                        // registered for it; anything else throws.
                        if (type != null && readType != type && !readType.Extends(type))
                        {
                            if (!readType.Extends(typeof(IJsonObjectProxy)) || readType != GetProxyType(type, additions))
                            {
                                throw new JsonSerializeException(false, "类型（{0}）不支持反序列化！", type);
                            }
                        }
                        type = readType;
                        isClassAttr = true;
                    }
                    else
                    {
                        if (type != null)
                        {
                            Type readType = GetProxyType(type, additions);
                            if (readType != null)
                            {
                                type = readType;
                            }
                        }
                        isClassAttr = false;
                    }
                    if (creator != null)
                    {
                        obj = creator.CreateObject(type);
                    }
                    if (type == null || type == typeof(object))
                    {
                        type = (obj == null ? typeof(JsonObject) : obj.GetType());
                    }
                    if (obj == null)
                    {
                        obj = CreateInstance(type);
                    }
                    jo = obj as IJsonObject;
                    if (jo == null)
                    {
                        jo = new JsonObjectProxy(obj);
                    }
                    // The class member selects the type but is not stored as a value.
                    if (isClassAttr)
                    {
                        goto checkEnd;
                    }
                }
                IJsonObjectCreator propCreator = null;
                Type propType = null;
                if (creator != null)
                {
                    creator.GetPropertyCreator(name, ref propCreator, ref propType);
                }
                if (propType == null)
                {
                    propType = (jo == null ? ((IJsonObjectInfo)this).GetPropType(type, name) : jo.GetPropType(this, name));
                }
                if (propCreator == null && obj is IJsonPropCreatorSupport)
                {
                    propCreator = ((IJsonPropCreatorSupport)obj).GetPropCreator(name);
                }
                // The object being filled, not its proxy, is the Parent while the member value is
                // read.
                object oldParent = SaveParent(obj);
                object value = ReadValue(helper, propType, propCreator, additions);
                RestoreParent(oldParent);
                ((IJsonObjectInfo)this).AddValue(name, value);
            // After a comma the next loop pass reads the next name, so a comma right before } is
            // accepted; anything other than a comma or } throws. Reaching end of input inside the
            // object ends the loop without an error.
            checkEnd:
                if (CheckReadComma(helper)) //逗号
                {
                    SkipSpace(helper);
                    continue;
                }
                if (helper.NextChar(out ch) && ch == '}') //结束标记
                {
                    break;
                }
                throw new JsonSerializeException(false, "读取不到“}”");
            }
            // An empty object gets an instance without proxy lookup and without SetPropValues.
            if (jo == null)
            {
                if (creator != null)
                {
                    obj = creator.CreateObject(type);
                }
                if (obj == null)
                {
                    obj = CreateInstance(type == null ? typeof(JsonObject) : type);
                }
                RestoreObjectValues(oldValues);
                return obj;
            }
            else
            {
                jo.SetPropValues(this);
                RestoreObjectValues(oldValues);
                return jo is IJsonObjectProxy ? ((IJsonObjectProxy)jo).Instance : jo;
            }
        }

        /// <summary>
        /// Consumes a comma after optional whitespace and comments; otherwise gives the char back
        /// and returns false.
        /// </summary>
        private bool CheckReadComma(DeserializeHelper helper)
        {
            SkipSpace(helper);
            char ch;
            bool success;
            if ((success = helper.NextChar(out ch)) && ch == ',')
            {
                helper.AcceptOffset();
                return true;
            }
            if (success)
            {
                helper.AcceptOffset(-1);
            }
            return false;
        }

        /// <summary>
        /// Reads a bare name of ASCII letters, digits, '_' and '-', or hands a double-quoted name
        /// to ReadString. Leading whitespace is committed away so the slice starts on the name. The
        /// name ends at whitespace, ':' or '.', and that terminator is given back. Any other char
        /// throws when checkEndChar is true; when it is false, as for enum member names, it ends a
        /// non-empty name instead.
        /// </summary>
        private string ReadAttrName(DeserializeHelper helper, bool checkEndChar)
        {
            bool exists = false;
            bool success = false;
            char ch;
            while (success = helper.NextChar(out ch))
            {
                switch (ch)
                {
                    case CT_CH_SPACE:
                    case CT_CH_CR:
                    case CT_CH_LF:
                    case CT_CH_TAB:
                        if (exists) goto exit1;
                        helper.AcceptOffset();
                        break;
                    case ':':
                    case '.':
                        if (!exists)
                            throw new JsonSerializeException(false, "在读取Json对象Key的时候，意外的读取到错误的字符：{0}", ch);
                        goto exit1;
                    // Only double quotes start a quoted name; a single quote falls to the default
                    // case and is rejected.
                    case '"':
                        if (!exists)
                        {
                            helper.AcceptOffset(-1);
                            return ReadString(helper);
                        }
                        else
                        {
                            throw new JsonSerializeException(false, "在读取Json对象Key的时候，意外的读取到错误的字符：{0}", ch);
                        }
                    default:
                        if ((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || ch == '_' || ch == '-')
                        {
                            exists = true;
                        }
                        else if (checkEndChar)
                        {
                            throw new JsonSerializeException(false, "在读取Json对象Key的时候，意外的读取到错误的字符：{0}", ch);
                        }
                        else
                        {
                            if (exists) goto exit1;
                            throw new JsonSerializeException(false, "在读取Json对象Key的时候，意外的读取到错误的字符：{0}", ch);
                        }
                        break;
                }
            }
        exit1:
            string rv = helper.ReadCurrentString(0, -1);
            if (success)
            {
                helper.AcceptOffset(-1);
            }
            return rv;
        }

        /// <summary>
        /// On success the terminator is given back and becomes the next token start, so true}
        /// succeeds and leaves }, while trueX fails. End of input right after the literal also
        /// counts as success.
        /// </summary>
        private bool CheckFlag(DeserializeHelper helper, string flag)
        {
            char ch;
            for (int i = 0, l = flag.Length; i < l; i++)
            {
                if (!helper.NextChar(out ch) || ch != flag[i])
                {
                    return false;
                }
            }
            if (helper.NextChar(out ch))
            {
                if (CheckCharEnd(ch))
                {
                    helper.AcceptOffset(-1);
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns null at end of input. The token start is kept at the first character, so a
        /// failed literal such as "tru" falls back to ReadEnum, which reads the whole word.
        /// A Nullable type is read as its underlying type.
        /// </summary>
        private object ReadValue(DeserializeHelper helper, Type type, IJsonObjectCreator creator, IDefinedTypeList additions)
        {
            // From here on, a Nullable target is read as its underlying type.
            if (type != null) type = Nullable.GetUnderlyingType(type) ?? type;
            SkipSpace(helper);
            char ch;
            while (helper.NextChar(out ch))
            {
                switch (ch)
                {
                    case '{':
                        helper.AcceptOffset(-1);
                        return ReadObject(helper, type, creator, additions);
                    case '[':
                        {
                            helper.AcceptOffset(-1);
                            // An array target with a registered proxy is read through the proxy
                            // type.
                            if (type != null)
                            {
                                Type proxyType = GetProxyType(type, additions);
                                if (proxyType != null)
                                {
                                    type = proxyType;
                                }
                            }
                            return ReadArray(helper, type, creator, additions);
                        }
                    // Words starting with t, f, n or u that are not these literals are read as
                    // enum tokens.
                    case 't':
                        if (CheckFlag(helper, "rue"))
                        {
                            return true;
                        }
                        return ReadEnum(helper, additions);
                    case 'f':
                        if (CheckFlag(helper, "alse"))
                        {
                            return false;
                        }
                        return ReadEnum(helper, additions);
                    case 'n':
                        if (CheckFlag(helper, "ull"))
                        {
                            return null;
                        }
                        return ReadEnum(helper, additions);
                    case 'u':
                        if (CheckFlag(helper, "ndefined"))
                        {
                            return null;
                        }
                        return ReadEnum(helper, additions);
                    case '-':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        helper.AcceptOffset(-1);
                        return ReadNumber(helper, type);
                    case '"':
                    case '\'':
                        {
                            helper.AcceptOffset(-1);
                            string str = ReadString(helper);
                            // A quoted string for a DateTime target is parsed with
                            // DateTime.TryParse in the current culture and throws on failure. For
                            // any other target the string is returned as is, and turning it into
                            // the property type is left to the object or ConvertValue.
                            if (type == typeof(DateTime))
                            {
                                DateTime dt;
                                if (DateTime.TryParse(str, out dt))
                                {
                                    return dt;
                                }
                                throw new JsonSerializeException(false, "无效的时间字符串：{0}", str);
                            }
                            return str;
                        }
                    case '/':
                        CheckSkipComment(helper, ch);
                        break;
                    default:
                        // Any other letter starts an enum token of the form TypeName.Member.
                        if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z'))
                        {
                            return ReadEnum(helper, additions);
                        }
                        throw new JsonSerializeException(false, "读取到无效的字符：{0}", ch);
                }
            }
            // End of input reads as null.
            return null;
        }

        /// <summary>
        /// Reads TypeName.Member. The type name ends at '.', so it must be a single name that the
        /// registries resolve, not a dotted full name. Whitespace may come before the dot, and the
        /// member name is parsed case-insensitively by Enum.Parse.
        /// </summary>
        private object ReadEnum(DeserializeHelper helper, IDefinedTypeList additions)
        {
            string typeName = ReadAttrName(helper, true);
            Type enumType = GetTypeFromString(null, typeName, additions);
            if (!enumType.IsEnum)
            {
                throw new JsonSerializeException(false, "类型“{0}”不是枚举。", enumType.ToString());
            }
            SkipSpace(helper);
            char ch;
            if (!helper.NextChar(out ch) || ch != '.') throw new JsonSerializeException(false, "读取不到“.”");
            helper.AcceptOffset();
            string value = ReadAttrName(helper, false);
            return Enum.Parse(enumType, value, true);
        }

        private void CheckSkipComment(DeserializeHelper helper, char ch)
        {
            if (ch == '/')
            {
                int commentType = 0;
                if (helper.NextChar(out ch))
                {
                    if (ch == '*')
                    {
                        commentType = 1;
                    }
                    else if (ch == '/')
                    {
                        commentType = 2;
                    }
                }
                if (commentType > 0)
                {
                    helper.AcceptOffset();
                    SkipComment(helper, commentType == 2);
                }
                else
                {
                    throw new JsonSerializeException(false, "读取到无效的字符：/");
                }
            }
        }

        private void SkipComment(DeserializeHelper helper, bool isLineComment)
        {
            char ch;
            if (isLineComment)
            {
                while (helper.NextChar(out ch) && ch != '\n')
                {
                }
            }
            else
            {
                while (helper.NextChar(out ch))
                {
                    if (ch == '*' && helper.NextChar(out ch))
                    {
                        if (ch == '/')
                        {
                            break;
                        }
                        helper.AcceptOffset(-1);
                    }
                }
            }
            helper.AcceptOffset();
        }

        /// <summary>
        /// Looks up the written name of a type in additions, then in definedTypes, then in a
        /// JsonSerializableAttribute declared on the type itself, without inheritance. When none
        /// matches it throws if checkExist is set, otherwise it returns null.
        /// </summary>
        private string GetTypeString(Type type, IDefinedTypeList additions, bool checkExist)
        {
            string value;
            if (additions != null)
            {
                if ((value = additions.GetTypeString(type)) != null)
                {
                    return value;
                }
            }
            value = definedTypes == null ? null : definedTypes.GetTypeString(type);
            if (value == null)
            {
                JsonSerializableAttribute[] attr = type.GetCustomAttributes(typeof(JsonSerializableAttribute), false) as JsonSerializableAttribute[];
                if (attr != null && attr.Length > 0)
                {
                    value = attr[0].Name;
                }
            }
            if (checkExist && value == null)
            {
                throw new JsonSerializeException(true, "类型“{0}”不是预设类型！", type.FullName);
            }
            return value;
        }

        /// <summary>
        /// Per-call additions take precedence over definedTypes; null means no proxy.
        /// </summary>
        private Type GetProxyType(Type srcType, IDefinedTypeList additions)
        {
            if (additions != null)
            {
                Type type;
                if ((type = additions.GetProxyType(srcType)) != null)
                {
                    return type;
                }
            }
            return definedTypes == null ? null : definedTypes.GetProxyType(srcType);
        }

        /// <summary>
        /// Same precedence as GetProxyType, and defaultType is passed through to the registries; a
        /// type string that neither registry knows throws.
        /// </summary>
        private Type GetTypeFromString(Type defaultType, string typeString, IDefinedTypeList additions)
        {
            Type type;
            if (additions != null)
            {
                if ((type = additions.GetTypeFromString(defaultType, typeString)) != null)
                {
                    return type;
                }
            }
            type = definedTypes == null ? null : definedTypes.GetTypeFromString(defaultType, typeString);
            if (type == null)
            {
                throw new JsonSerializeException(false, "找不到“{0}”对应的类型！", typeString);
            }
            return type;
        }

        /// <summary>
        /// Needs a parameterless constructor, which may be non-public; Activator throws when none
        /// exists.
        /// </summary>
        private object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type, instFlags, null, null, null);
        }

        /// <summary>
        /// Picks the array wrapper for a target type. An IJsonArray type is instantiated, a
        /// one-dimensional array type gets a JsonArrayProxy over a one-element array of its element
        /// type, and an IList type gets a JsonListProxy over a new instance. Other types, including
        /// multi-dimensional arrays, throw. No type, or object, gives a proxy over null.
        /// </summary>
        private IJsonArray CreateArrayInstance(Type type)
        {
            if (type != null && type != typeof(object))
            {
                if (type.Extends(typeof(IJsonArray)))
                {
                    return CreateInstance(type) as IJsonArray;
                }
                if (type.IsArray && type.GetArrayRank() == 1)
                {
                    return new JsonArrayProxy(Array.CreateInstance(type.GetElementType(), 1));
                }
                if (type.Extends(typeof(IList)))
                {
                    return new JsonListProxy((IList)CreateInstance(type));
                }
                throw new JsonSerializeException(false, "类型“{0}”不是支持JSON反序列化的数组类型！", type.FullName);
            }
            return new JsonArrayProxy(null);
        }

        /// <summary>
        /// The IJsonObjectInfo value members read and write the current valueDic; through them
        /// IJsonObject implementations reach the values during GetPropValues and SetPropValues.
        /// With no map yet, every lookup finds nothing.
        /// </summary>
        bool IJsonObjectInfo.TryGetValue(string name, out object value)
        {
            if (valueDic != null)
            {
                return valueDic.TryGetValue(name, out value);
            }
            value = null;
            return false;
        }

        object IJsonObjectInfo.GetValue(string name)
        {
            object value;
            return (valueDic != null && valueDic.TryGetValue(name, out value)) ? value : null;
        }

        /// <summary>
        /// A found value is converted with ConvertValue, so a dictionary or a string holding JSON
        /// can come back as an object of type T.
        /// </summary>
        T IJsonObjectInfo.GetValue<T>(string name, T defaultValue)
        {
            object rv;
            if (valueDic != null && valueDic.TryGetValue(name, out rv))
            {
                return ConvertValue<T>(rv);
            }
            return defaultValue;
        }

        /// <summary>
        /// Creates the map on first use with case-insensitive ordinal keys. A repeated name
        /// replaces the earlier value, so after {a:1,A:2} only the value 2 remains.
        /// </summary>
        void IJsonObjectInfo.AddValue(string name, object value)
        {
            if (valueDic == null)
            {
                valueDic = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }
            valueDic[name] = value;
        }

        bool IJsonObjectInfo.RemoveValue(string name)
        {
            return valueDic == null ? false : valueDic.Remove(name);
        }

        /// <summary>
        /// Builds the JSON name to property map for a type. Only properties with both a getter and
        /// a setter count, and JsonIgnore removes one. A property with JsonField keeps that
        /// attribute, named after the property when it has no name. Without one, an entry is made
        /// only when the type has no JsonSerializable attribute or that attribute sets
        /// AllProperties. Each entry records its PropertyInfo and a default value normalized for
        /// the property type.
        /// </summary>
        private static StringDictionary<JsonFieldAttribute> GetJsonProperties(Type type)
        {
            bool mapAllProperties = true;
            // Inherited attributes count here, unlike in GetTypeString.
            JsonSerializableAttribute[] attr = type.GetCustomAttributes(typeof(JsonSerializableAttribute), true) as JsonSerializableAttribute[];
            JsonSerializableAttribute typeAttr = (attr != null && attr.Length > 0 ? attr[0] : null);
            if (typeAttr != null)
            {
                mapAllProperties = attr[0].AllProperties;
            }
            PropertyInfo[] pis = type.GetProperties(propFlags);
            int l = pis.Length;
            StringDictionary<JsonFieldAttribute> dic = new StringDictionary<JsonFieldAttribute>(true, l);
            for (int i = 0; i < l; i++)
            {
                PropertyInfo pi = pis[i];
                if (pi.CanWrite && pi.CanRead)//有上面声明的两个方法
                {
                    JsonIgnoreAttribute[] jia = pi.GetCustomAttributes(typeof(JsonIgnoreAttribute), true) as JsonIgnoreAttribute[];
                    if (jia == null || jia.Length == 0)
                    {
                        JsonFieldAttribute[] jfa = pi.GetCustomAttributes(typeof(JsonFieldAttribute), true) as JsonFieldAttribute[];
                        JsonFieldAttribute jf = jfa != null && jfa.Length > 0 ? jfa[0] : null;
                        if (jfa != null && jfa.Length > 0)
                        {
                            if (string.IsNullOrEmpty(jf.Name))
                            {
                                jf.Name = GetName(typeAttr != null && typeAttr.FirstSmallLetter, pi.Name);
                            }
                        }
                        else if (mapAllProperties)
                        {
                            jf = new JsonFieldAttribute(GetName(typeAttr != null && typeAttr.FirstSmallLetter, pi.Name));
                        }
                        if (jf != null)
                        {
                            jf.ObjectProperty = pi;
                            object value = jf.DefaultValue;
                            if (JsonInnerHelper.CheckDefaultValue(ref value, pi.PropertyType))
                            {
                                jf.DefaultValue = value;
                            }
                            dic.Add(jf.Name, jf);
                        }
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Lowers only an ASCII capital first letter: UserName becomes userName, while _name stays
        /// as it is.
        /// </summary>
        private static string GetName(bool isSmallLetterFirst, string name)
        {
            if (isSmallLetterFirst && name != null && name.Length > 0)
            {
                char ch = name[0];
                if (ch >= 'A' && ch <= 'Z')
                {
                    name = ((char)(ch - 'A' + 'a')).ToString() + name.Substring(1);
                }
            }
            return name;
        }

        /// <summary>
        /// Cached lookup under a reader lock. On a miss the map is built with no lock held, then
        /// added under the writer lock after a second check. When two threads race, the first map
        /// added wins and both return it.
        /// </summary>
        private StringDictionary<JsonFieldAttribute> GetPropertyInfos(Type type)
        {
            StringDictionary<JsonFieldAttribute> dic;
            bool inReadLock = false;
            try
            {
                typeLock.AcquireReaderLock(Timeout.Infinite);
                inReadLock = true;
                if (!typeDic.TryGetValue(type, out dic))
                {
                    // The reader lock is released before the writer lock is requested, because
                    // taking the writer lock while this thread still holds the reader lock would
                    // block.
                    typeLock.ReleaseReaderLock();
                    inReadLock = false;
                    StringDictionary<JsonFieldAttribute> props = GetJsonProperties(type);
                    typeLock.AcquireWriterLock(Timeout.Infinite);
                    try
                    {
                        if (!typeDic.TryGetValue(type, out dic))
                        {
                            typeDic.Add(type, props);
                            dic = props;
                        }
                    }
                    finally
                    {
                        typeLock.ReleaseWriterLock();
                    }
                }
            }
            finally
            {
                // inReadLock records whether the reader lock is still held, so it is released
                // exactly once on every path, including exceptions.
                if (inReadLock)
                {
                    typeLock.ReleaseReaderLock();
                }
            }
            return dic;
        }

        /// <summary>
        /// A null or empty list matches nothing.
        /// </summary>
        private bool InStringList(string name, string[] strList)
        {
            if (strList != null && strList.Length > 0)
            {
                foreach (string str in strList)
                {
                    if (JsonInnerHelper.EqualsString(name, str))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the type declared on the JsonField attribute when set, else the property's own
        /// type. For a null owner or an unknown name it returns null, which leaves the reader
        /// without a target type.
        /// </summary>
        Type IJsonObjectInfo.GetPropType(Type ownerType, string name)
        {
            if (ownerType != null)
            {
                JsonFieldAttribute jf;
                if (GetPropertyInfos(ownerType).TryGetValue(name, out jf))
                {
                    Type type = jf.DefinedType;
                    if (type == null)
                    {
                        type = jf.ObjectProperty.PropertyType;
                    }
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the current valueDic into the object's mapped properties, skipping ignored names.
        /// A name missing from the map sets the property to its default value, unless that default
        /// is the IgnoreDefault marker, which leaves the property as it is. Each value goes through
        /// ConvertValue to the property type before reflection sets it.
        /// </summary>
        void IJsonObjectInfo.SetProperties(object value, params string[] ignorePropNames)
        {
            if (value != null)
            {
                Type type = value.GetType();
                StringDictionary<JsonFieldAttribute> dic = GetPropertyInfos(type);
                if (dic != null && dic.Count > 0)
                {
                    foreach (KeyValuePair<string, JsonFieldAttribute> pair in dic)
                    {
                        if (!InStringList(pair.Key, ignorePropNames))
                        {
                            object rv;
                            if (!(valueDic != null && valueDic.TryGetValue(pair.Key, out rv)))
                            {
                                rv = pair.Value.DefaultValue;
                                if (rv == JsonFieldAttribute.IgnoreDefault) continue;
                            }
                            rv = ConvertValue(rv, pair.Value.ObjectProperty.PropertyType);
                            pair.Value.ObjectProperty.SetValue(value, rv, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every mapped property that is not ignored and adds it with AddValue only when it
        /// differs from the default by object.Equals; an int property holding the default 0 is left
        /// out of the output.
        /// </summary>
        void IJsonObjectInfo.GetProperties(object value, params string[] ignorePropNames)
        {
            if (value != null)
            {
                Type type = value.GetType();
                StringDictionary<JsonFieldAttribute> dic = GetPropertyInfos(type);
                if (dic != null && dic.Count > 0)
                {
                    foreach (KeyValuePair<string, JsonFieldAttribute> pair in dic)
                    {
                        if (!InStringList(pair.Key, ignorePropNames))
                        {
                            object v = pair.Value.ObjectProperty.GetValue(value, null);
                            if (!object.Equals(v, pair.Value.DefaultValue))
                            {
                                ((IJsonObjectInfo)this).AddValue(pair.Key, v);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by ReadObject and ReadArray while a nested value is read.
        /// </summary>
        object IJsonSerailizeInfo.Parent { get { return parent; } }

        /// <summary>
        /// State and named state are kept by MultiStateInfo.
        /// </summary>
        object IJsonSerailizeInfo.State
        {
            get { return base.State; }
            set { base.State = value; }
        }

        object IJsonSerailizeInfo.this[string stateName]
        {
            get { return base[stateName]; }
            set { base[stateName] = value; }
        }

        /// <summary>
        /// Exchange point for IJsonArray implementations: GetElementValues sets it and
        /// SetElementValues reads it.
        /// </summary>
        object[] IJsonArrayInfo.Values
        {
            get { return arrayValues; }
            set { arrayValues = value; }
        }

        /// <summary>
        /// Walks the map it was given; with no map it yields nothing.
        /// </summary>
        private class JsonObjectInfoEnumerator : IEnumerator, IEnumerator<KeyValuePair<string, object>>, IDisposable
        {
            private Dictionary<string, object> dic;
            private Dictionary<string, object>.Enumerator en;

            public JsonObjectInfoEnumerator(Dictionary<string, object> dic)
            {
                this.dic = dic;
                if (dic != null)
                    en = dic.GetEnumerator();
            }

            KeyValuePair<string, object> IEnumerator<KeyValuePair<string, object>>.Current { get { return en.Current; } }
            void IDisposable.Dispose() { en.Dispose(); dic = null; }
            object IEnumerator.Current { get { return dic == null ? null : (object)en.Current; } }
            bool IEnumerator.MoveNext() { return dic == null ? false : en.MoveNext(); }
            void IEnumerator.Reset() { en.Dispose(); en = dic.GetEnumerator(); }
        }

        /// <summary>
        /// Enumerates whichever map is current at the time of the call, so it reflects the object
        /// being handled inside GetPropValues or SetPropValues callbacks.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new JsonObjectInfoEnumerator(valueDic);
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            return new JsonObjectInfoEnumerator(valueDic);
        }
    }
}
