using System;
using System.Data.SQLite;

namespace PeltaLin.Domain.Objects
{
    /// <summary>
    /// Rows of a command, run when constructed. The reader holds one reference to the thread
    /// connection and gives it back when disposed (or at once when the command fails).
    /// </summary>
    public sealed class DBThreadDataReader : IDisposable
    {
        private readonly DBThreadConnection connection;
        private readonly SQLiteDataReader reader;

        public DBThreadDataReader(DBThreadConnection connection, SQLiteCommand command)
        {
            this.connection = connection;
            try
            {
                reader = command.ExecuteReader();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public bool Read()
        {
            return reader.Read();
        }

        /// <summary>The column's value (names compared without case); DBNull.Value for NULL.</summary>
        public object this[string columnName]
        {
            get { return reader[columnName]; }
        }

        public void Dispose()
        {
            reader.Dispose();
            connection.Dispose();
        }
    }
}
