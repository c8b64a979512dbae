/*
 * Holds a query result as an ordered column list plus rows of cells, and resolves a column name to
 * its position so that a cell can be read by name or by index.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.data.access
{
    /// <summary>
    /// 查询结果数据表.
    /// 存储单行数据查询时的元数据.
    /// </summary>
    public class QueryDataTable
    {

        private IList<Column> columns = new List<Column>();

        private IList<Row> rows = new List<Row>();

        public virtual int getColumnIndex(String columnName)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                // Names match case-insensitively and the scan returns the first hit, so with
                // duplicate names the later columns cannot be reached by name; a missing name
                // throws instead of returning -1.
                if (columns[i].Name.Equals(columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            throw new Exception(columnName + " not found");
        }

        public virtual CellValue getValue(String columnName, int rowIndex)
        {
            int colIndex = getColumnIndex(columnName);
            return getValue(colIndex, rowIndex);
        }

        public virtual CellValue getValue(int columnIndex, int rowIndex)
        {
            return rows[rowIndex].getValue(columnIndex);
        }

        public virtual IList<Column> Columns
        {
            get
            {
                return columns;
            }
        }

        public virtual IList<Row> Rows
        {
            get
            {
                return rows;
            }
        }

    }
}
