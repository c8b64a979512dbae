using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace PeltaLin.Domain.Objects
{
    /// <summary>
    /// The calling thread's connection to a database, shared by nested users on that thread:
    /// each GetThreadConnection takes one reference, each Dispose gives one back, and the last
    /// closes the connection.
    /// </summary>
    public sealed class DBThreadConnection : IDisposable
    {
        [ThreadStatic]
        private static Dictionary<Databases, DBThreadConnection> threadConnections;

        private readonly Databases db;
        private readonly SQLiteConnection connection;
        private int references;

        private DBThreadConnection(Databases db, SQLiteConnection connection)
        {
            this.db = db;
            this.connection = connection;
        }

        /// <summary>The calling thread's connection to <paramref name="db"/>; <paramref name="timeout"/> is the busy timeout in milliseconds.</summary>
        public static DBThreadConnection GetThreadConnection(Databases db, int timeout)
        {
            if (threadConnections == null) threadConnections = new Dictionary<Databases, DBThreadConnection>();
            DBThreadConnection threadConnection;
            if (!threadConnections.TryGetValue(db, out threadConnection))
            {
                SQLiteConnection connection = DatabaseFiles.Open(db);
                connection.BusyTimeout = timeout;
                threadConnection = new DBThreadConnection(db, connection);
                threadConnections[db] = threadConnection;
            }
            threadConnection.references++;
            return threadConnection;
        }

        /// <summary>A command on this connection with the given parameters.</summary>
        public SQLiteCommand SetCommand(string sql, params SQLiteParameter[] values)
        {
            var cmd = new SQLiteCommand(sql, connection);
            if (values != null) cmd.Parameters.AddRange(values);
            return cmd;
        }

        /// <summary>The query's rows, fully loaded.</summary>
        public DataTable GetDataTable(string sql, params SQLiteParameter[] values)
        {
            using (SQLiteCommand cmd = SetCommand(sql, values))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        public void Dispose()
        {
            if (--references > 0) return;
            threadConnections.Remove(db);
            connection.Dispose();
        }
    }
}
