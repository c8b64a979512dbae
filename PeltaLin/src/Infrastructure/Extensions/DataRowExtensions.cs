/*
 * Reads a DataRow cell as T. A NULL cell gives default(T), or null for the nullable form. Any
 * other value goes through Convert.ChangeType with the invariant culture, so the text "1.5" read
 * as double gives 1.5 whatever the thread's culture. A value that cannot be converted throws.
 */
using System;
using System.Data;
using System.Globalization;

namespace PeltaLin.Infrastructure.Extensions
{
    /// <summary>Typed cell values of a DataRow; NULL gives the default or null.</summary>
    public static class DataRowExtensions
    {
        public static T GetValue<T>(this DataRow row, string column)
        {
            object value = row[column];
            if (value == DBNull.Value) return default(T);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public static T? GetNullableValue<T>(this DataRow row, string column) where T : struct
        {
            object value = row[column];
            if (value == DBNull.Value) return null;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
