/*
 * Static helpers that run parameterized SQL against the Databases.AllData thread connection, each
 * getting it with the same arguments. GetReader hands the open connection to the returned
 * DBThreadDataReader and does not dispose it. The table and entity helpers fill a DataTable and
 * dispose the connection before returning.
 */
using PeltaLin.Domain.Objects;
using PeltaLin.Infrastructure.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace DataProviders
{
	public class DBHelper
	{
		/// <summary>
		/// Callers must dispose the returned reader, as PassProductProvider does with using,
		/// because the connection is not disposed here.
		/// </summary>
		internal static DBThreadDataReader GetReader(string safeSql, params SQLiteParameter[] values)
		{
            DBThreadConnection threadConnection = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000);
			using (SQLiteCommand command = threadConnection.SetCommand(safeSql, values))
			{
                return new DBThreadDataReader(threadConnection, command);
			}
		}

        internal static DataTable GetDataTable(string safeSql, params SQLiteParameter[] values)
        {
            using (DBThreadConnection threadConnection = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000))
            {
                return threadConnection.GetDataTable(safeSql, values);
            }
        }

        /// <summary>
        /// The whole result set is loaded into a table first, then FirstOrDefault builds at most
        /// one entity from it through creator.
        /// </summary>
        internal static TEntity GetEntity<TEntity>(System.Func<DataRow, TEntity> creator, string safeSql, params SQLiteParameter[] values) where TEntity : new()
		{
			using (DBThreadConnection threadConnection = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000))
			{
                return threadConnection.GetDataTable(safeSql, values).FirstOrDefault<TEntity>(creator, true);
			}
		}

		/// <summary>
		/// Like GetEntity, but ToObjects maps every row of the loaded table through creator into a
		/// list.
		/// </summary>
		internal static List<TEntity> GetEntities<TEntity>(System.Func<DataRow, TEntity> creator, string safeSql, params SQLiteParameter[] values) where TEntity : new()
		{
			using (DBThreadConnection threadConnection = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000))
			{
				return threadConnection.GetDataTable(safeSql, values).ToObjects<TEntity>(creator, true);
			}
		}
	}
}
