/*
 * Stores one result row's cells by position and resolves a column name through the owning table,
 * so cells must be added in the table's column order.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.data.access
{
    /// <summary>
    /// 行数据.
    /// </summary>
    public class Row
    {
        private QueryDataTable queryDataTable;

        private IList<CellValue> values = new List<CellValue>();

        public Row(QueryDataTable queryDataTable)
        {
            this.queryDataTable = queryDataTable;
        }

        public virtual IList<CellValue> Values
        {
            get
            {
                return values;
            }
        }

        public virtual CellValue getValue(int index)
        {
            return values[index];
        }

        public virtual CellValue getValue(String columnName)
        {
            // Throws when the table has no such column, since getColumnIndex never returns a
            // sentinel.
            return getValue(queryDataTable.getColumnIndex(columnName));
        }

    }
}
