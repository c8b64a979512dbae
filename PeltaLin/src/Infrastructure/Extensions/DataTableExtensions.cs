using System;
using System.Collections.Generic;
using System.Data;

namespace PeltaLin.Infrastructure.Extensions
{
    /// <summary>Rows of a DataTable mapped to objects.</summary>
    public static class DataTableExtensions
    {
        /// <summary>The first row mapped by <paramref name="creator"/>, or the default when there are no rows. <paramref name="flag"/> is not read.</summary>
        public static T FirstOrDefault<T>(this DataTable table, Func<DataRow, T> creator, bool flag)
        {
            return table.Rows.Count == 0 ? default(T) : creator(table.Rows[0]);
        }

        /// <summary>Every row mapped by <paramref name="creator"/>. <paramref name="flag"/> is not read.</summary>
        public static List<T> ToObjects<T>(this DataTable table, Func<DataRow, T> creator, bool flag)
        {
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
                list.Add(creator(row));
            return list;
        }
    }
}
