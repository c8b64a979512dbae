/*
 * Converts loosely typed values read from JSON into requested .NET types, and supplies default
 * values for members whose declared default is null. ConvertNonObjectValue chooses a conversion by
 * the target's TypeCode. Empty strings become zero-like values, and int or long sources bound for
 * DateTime go through the packed digit formats of ConvertDateTime. Other IConvertible values use
 * their ToXxx methods with a null format provider. CheckDefaultValue takes boxed zeros from a
 * table that the static constructor fills once and nothing else writes.
 */
using System;
using System.Collections.Generic;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// The class has to stay static and non-generic because Extends is declared as an extension
    /// method on Type.
    /// </summary>
    internal static class JsonInnerHelper
    {
        #region 内部静态字段

        /// <summary>
        /// Open Nullable&lt;&gt; definition taken from int?.
        /// </summary>
        private static readonly Type NullableType = typeof(int?).GetGenericTypeDefinition();
        /// <summary>
        /// Maps a value type to its boxed zero, and is read only through the TryGetValue call in
        /// CheckDefaultValue.
        /// </summary>
        private static readonly Dictionary<Type, object> defaultTypeValues;

        #endregion

        #region 静态构造函数

        static JsonInnerHelper()
        {
            // Default values for a null default; double, float and enum types are absent, so
            // CheckDefaultValue reports false for them.
            defaultTypeValues = new Dictionary<Type, object>();
            // Each zero is cast to the exact type of its key so the boxed default unboxes as that
            // type; a boxed int 0 stored under byte would fail to unbox as a byte.
            defaultTypeValues.Add(typeof(bool), false);
            defaultTypeValues.Add(typeof(byte), (byte)0);
            defaultTypeValues.Add(typeof(sbyte), (sbyte)0);
            defaultTypeValues.Add(typeof(char), (char)0);
            defaultTypeValues.Add(typeof(short), (short)0);
            defaultTypeValues.Add(typeof(ushort), (ushort)0);
            defaultTypeValues.Add(typeof(int), 0);
            defaultTypeValues.Add(typeof(uint), (uint)0);
            defaultTypeValues.Add(typeof(long), (long)0);
            defaultTypeValues.Add(typeof(ulong), (ulong)0);
            defaultTypeValues.Add(typeof(decimal), (decimal)0);
            defaultTypeValues.Add(typeof(DateTime), new DateTime());
        }
        #endregion

        #region 内部静态方法

        /// <summary>
        /// The argument order is the reverse of IsAssignableFrom:
        /// typeof(string).Extends(typeof(object)) is true, and so is a type compared with itself or
        /// with an interface it implements.
        /// </summary>
        internal static bool Extends(this Type childType, Type parentType)
        {
            return parentType.IsAssignableFrom(childType);
        }

        // 转换值为目标类型。
        // @value: 要转换的值
        // @toType: 目标类型
        // Return: 转换后的值；无法转换时返回原值
        internal static object ConvertNonObjectValue(object value, Type toType)
        {
            // A null value throws NullReferenceException here, so callers must deal with null
            // before calling.
            Type valueType = value.GetType();
            // Values already of the target type, or assignable to it, are returned unchanged.
            if (toType != valueType && !Extends(valueType, toType))
            {
                // Empty strings become zero or false for primitive targets; other targets get the
                // empty string back.
                if (valueType == typeof(string) && ((string)value).Length == 0)
                {
                    // An enum target reports the code of its underlying type, so it receives a
                    // plain integral zero such as a boxed int 0, not an enum value; the String and
                    // Object codes match no case.
                    switch (Type.GetTypeCode(toType))
                    {
                        case TypeCode.Boolean:
                            value = false;
                            break;
                        case TypeCode.Byte:
                            value = (byte)0;
                            break;
                        case TypeCode.Char:
                            value = (char)0;
                            break;
                        case TypeCode.DateTime:
                            // An empty string for a DateTime becomes the current local time, not
                            // DateTime.MinValue.
                            value = DateTime.Now;
                            break;
                        case TypeCode.Decimal:
                            value = (decimal)0;
                            break;
                        case TypeCode.Double:
                            value = (double)0;
                            break;
                        case TypeCode.Int16:
                            value = (short)0;
                            break;
                        case TypeCode.Int32:
                            value = 0;
                            break;
                        case TypeCode.Int64:
                            value = (long)0;
                            break;
                        case TypeCode.SByte:
                            value = (sbyte)0;
                            break;
                        case TypeCode.Single:
                            value = (float)0;
                            break;
                        case TypeCode.UInt16:
                            value = (ushort)0;
                            break;
                        case TypeCode.UInt32:
                            value = (uint)0;
                            break;
                        case TypeCode.UInt64:
                            value = (ulong)0;
                            break;
                    }
                }
                else
                {
                    // A null provider makes the ToXxx calls below use the current culture when
                    // parsing strings, so whether "1.5" converts to double depends on the
                    // culture's decimal separator; out-of-range or unparsable input throws, e.g.
                    // 300 to byte gives OverflowException.
                    System.IConvertible convertibleValue = value as System.IConvertible;
                    if (convertibleValue != null)
                    {
                        // A string or object target matches no case, so a convertible value keeps
                        // its type, e.g. an int 5 requested as string stays int 5; only values
                        // without IConvertible reach the ToString branch below.
                        switch (Type.GetTypeCode(toType))
                        {
                            case TypeCode.Boolean:
                                var strValue = value as string;
                                int intValue;
                                // A one-character digit string maps to a boolean, so "0" gives
                                // false and "5" true; "10" goes to ToBoolean and throws.
                                if (strValue != null && strValue.Length == 1 && Int32.TryParse(strValue, out intValue))
                                {
                                    value = (intValue != 0);
                                }
                                else
                                {
                                    // For strings this accepts only "true" or "false" in any
                                    // letter case, and other text throws FormatException; numeric
                                    // sources give true when non-zero.
                                    value = convertibleValue.ToBoolean(null);
                                }
                                break;
                            case TypeCode.Byte:
                                value = convertibleValue.ToByte(null);
                                break;
                            case TypeCode.Char:
                                value = convertibleValue.ToChar(null);
                                break;
                            case TypeCode.DateTime:
                                // Only int or long sources use the packed numeric date form;
                                // strings and other numbers use ToDateTime.
                                if (valueType == typeof(long) || valueType == typeof(int))
                                    value = ConvertDateTime(convertibleValue.ToInt64(null));
                                else
                                    value = convertibleValue.ToDateTime(null);
                                break;
                            case TypeCode.Decimal:
                                value = convertibleValue.ToDecimal(null);
                                break;
                            case TypeCode.Double:
                                value = convertibleValue.ToDouble(null);
                                break;
                            case TypeCode.Int16:
                                value = convertibleValue.ToInt16(null);
                                break;
                            case TypeCode.Int32:
                                value = convertibleValue.ToInt32(null);
                                break;
                            case TypeCode.Int64:
                                value = convertibleValue.ToInt64(null);
                                break;
                            case TypeCode.SByte:
                                value = convertibleValue.ToSByte(null);
                                break;
                            case TypeCode.Single:
                                value = convertibleValue.ToSingle(null);
                                break;
                            case TypeCode.UInt16:
                                value = convertibleValue.ToUInt16(null);
                                break;
                            case TypeCode.UInt32:
                                value = convertibleValue.ToUInt32(null);
                                break;
                            case TypeCode.UInt64:
                                value = convertibleValue.ToUInt64(null);
                                break;
                        }
                    }
                    else if (toType == typeof(string))
                        value = value.ToString();
                }
            }
            // When no branch applies, the value comes back unchanged, so the result is not
            // guaranteed to be of toType.
            return value;
        }

        private static DateTime ConvertDateTime(long value)
        {
            // Up to eight digits is read as yyyyMMdd, e.g. 20240315 gives 2024-03-15.
            if (value <= 99999999L)
            {
                // The int casts cannot overflow because this branch only holds values up to
                // 99999999. Fewer than five digits give year 0: 315 gives year 0, month 3 and day
                // 15, so the DateTime constructor throws. Negative values also land here and
                // throw.
                int year = (int)value / 10000;
                int month = (int)value % 10000 / 100;
                int day = (int)value % 100;
                // Invalid parts such as month 13 or day 0 throw ArgumentOutOfRangeException.
                return new DateTime(year, month, day);
            }
            else if (value <= 99999999999999L)
            {
                // Takes two digits at a time from the right as yyyyMMddHHmmss: 20240315103045
                // gives second 45, minute 30, hour 10, day 15, month 3 and year 2024. Nine to
                // thirteen digits shift the fields, so 123456789 has second 89 and throws.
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
            // Values longer than fourteen digits have no format and throw.
            throw new Exception();
        }

        /// <summary>
        /// With a null default, defValue is replaced by the boxed zero from the table when the type
        /// is listed, and a class keeps null and returns true. An interface, Nullable&lt;T&gt;,
        /// double or enum is neither, so the method returns false and defValue stays null. A
        /// non-null boxed int 0 given for a long type returns false, because int is not assignable
        /// to long.
        /// </summary>
        internal static bool CheckDefaultValue(ref object defValue, Type type)
        {
            if (defValue == null)
                return type.IsClass || defaultTypeValues.TryGetValue(type, out defValue);
            // A non-null default must be assignable to the type.
            return type.IsAssignableFrom(defValue.GetType());
        }

        // 比较两字符串是否相等，忽略大小写。
        internal static bool EqualsString(string str1, string str2)
        {
            // The ordinal comparison ignores culture; two nulls compare equal, and a null compared
            // with any string is unequal.
            return String.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
