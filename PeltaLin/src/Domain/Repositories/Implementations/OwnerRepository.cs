/*
 * Reads and updates the Owner row in an install's Pos database. Get picks the Pos file under the
 * given path or the default application root. It returns null when the file or the Owner table is
 * missing, and otherwise reads the first row's Account and Version. ModifyApplicationVersion
 * always works on this install's Pos database. Each method opens and closes its own connection
 * rather than sharing a thread connection.
 */
using System.Data.SQLite;
using System.IO;
using PeltaLin.Domain.Objects;

namespace PeltaLin.Domain.Repositories.Implementations
{
    /// <summary>The single row of the Owner table in an install's Pos database.</summary>
    public class OwnerRepository : IOwnerRepository
    {
        public Owner Get(bool fromAppPath, string appPath)
        {
            // A null root makes DatabaseFiles fall back to AppRoot, so appPath is ignored when
            // fromAppPath is false.
            string root = fromAppPath ? appPath : null;
            // An install without a Pos database has no owner; nothing is created there.
            if (!File.Exists(DatabaseFiles.GetPath(Databases.Pos, root))) return null;
            using (SQLiteConnection connection = DatabaseFiles.Open(Databases.Pos, root))
            using (var cmd = new SQLiteCommand("select count(*) from sqlite_master where type = 'table' and name = @name", connection))
            {
                cmd.Parameters.AddWithValue("@name", "Owner");
                // A file without an Owner table gives null here instead of making the select below
                // throw.
                if (System.Convert.ToInt32(cmd.ExecuteScalar()) == 0) return null;
                cmd.CommandText = "select Account, Version from Owner limit 1";
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // An Owner table with no rows also gives null, as for a missing table.
                    if (!reader.Read()) return null;
                    return new Owner
                    {
                        Account = reader.IsDBNull(0) ? null : reader.GetString(0),
                        Version = reader.IsDBNull(1) ? null : reader.GetString(1)
                    };
                }
            }
        }

        public bool ModifyApplicationVersion(string account, string version)
        {
            using (SQLiteConnection connection = DatabaseFiles.Open(Databases.Pos))
            using (var cmd = new SQLiteCommand("update Owner set Version = @version where Account = @account", connection))
            {
                cmd.Parameters.AddWithValue("@version", version);
                cmd.Parameters.AddWithValue("@account", account);
                // True when at least one row has this account; every matching row gets the
                // version, and an unknown account gives false.
                return cmd.ExecuteNonQuery() > 0;
            }
        }
    }
}
