/*
 * Creates and migrates the install's SQLite databases. IfNotExitCreateDB hands creation to
 * DatabaseFiles. UpdateDB opens the new install's database, attaches the old file as olddb and
 * copies it table by table inside one transaction; the private helpers ReadFirstColumn and Execute
 * each run one statement on that same connection. UpdateDB logs its failures and returns false
 * instead of throwing. UpgradeSyncData asks the store server for the owner's account and reports a
 * single finished progress step.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using log4net;
using PeltaLin.Domain.Objects;

namespace PeltaLin.Domain.Services.Implementations
{
    /// <summary>Creation and migration of the install's databases.</summary>
    public class SystemServices : ISystemServices
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(SystemServices));

        public void IfNotExitCreateDB(Databases db)
        {
            DatabaseFiles.CreateIfMissing(db);
        }

        /// <summary>
        /// In one transaction, each table of the old database (created from its old definition when
        /// the new one lacks it) gets the old rows in the columns both have, in place of its own.
        /// </summary>
        public bool UpdateDB(string oldAppPath, string newAppPath, Databases db)
        {
            string oldFile = DatabaseFiles.GetPath(db, oldAppPath);
            if (!File.Exists(oldFile))
            {
                logger.Info("No old database " + oldFile);
                // With no old file there is nothing to carry over, and that counts as success.
                return true;
            }
            try
            {
                using (SQLiteConnection connection = DatabaseFiles.Open(db, newAppPath))
                {
                    // The attach runs before BeginTransaction because SQLite refuses to attach a
                    // database inside a transaction.
                    Execute(connection, "attach database @file as olddb", new SQLiteParameter("@file", oldFile));
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        List<string> newTables = ReadFirstColumn(connection, "select name from main.sqlite_master where type = 'table'");
                        // Names starting with sqlite, the engine's internal tables such as
                        // sqlite_sequence, are left out; SQLite's like ignores ASCII case.
                        foreach (string table in ReadFirstColumn(connection, "select name from olddb.sqlite_master where type = 'table' and name not like 'sqlite%'"))
                        {
                            // A table the new database lacks is made from the old CREATE
                            // statement, which has no schema prefix and so lands in main.
                            if (!newTables.Contains(table, StringComparer.OrdinalIgnoreCase))
                                Execute(connection, ReadFirstColumn(connection, "select sql from olddb.sqlite_master where type = 'table' and name = @name", new SQLiteParameter("@name", table))[0]);
                            // Only columns both tables have are copied, in the new table's order
                            // and quoted; old (Id, Name, Note) and new (Id, Name, Added) give
                            // "Id", "Name", and Added takes its default.
                            List<string> oldColumns = ReadFirstColumn(connection, "select name from pragma_table_info(@name, 'olddb')", new SQLiteParameter("@name", table));
                            string columns = string.Join(", ", ReadFirstColumn(connection, "select name from pragma_table_info(@name, 'main')", new SQLiteParameter("@name", table))
                                .Where(c => oldColumns.Contains(c, StringComparer.OrdinalIgnoreCase)).Select(c => "\"" + c + "\""));
                            // The new rows are removed first so the old rows replace them; with no
                            // shared columns the table simply ends up empty.
                            Execute(connection, "delete from main.\"" + table + "\"");
                            if (columns.Length > 0)
                                Execute(connection, "insert into main.\"" + table + "\" (" + columns + ") select " + columns + " from olddb.\"" + table + "\"");
                        }
                        // An exception before Commit disposes the transaction uncommitted, so no
                        // table keeps a partial copy.
                        transaction.Commit();
                    }
                    // Detaching only after the commit releases the old file once the copy is
                    // final.
                    Execute(connection, "detach database olddb");
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Error("Migrating " + oldFile + " failed.", e);
                return false;
            }
        }

        public bool UpgradeSyncData(string oldAppPath, Owner owner, Action<ProgressStep> progress)
        {
            // The count comes from the store server; oldAppPath is not read.
            int count = StoreServer.PullSyncData(owner.Account);
            // Value equals Maximum, so the one reported step already shows the task as complete.
            progress(new ProgressStep { Value = 1, Maximum = 1, Message = count + " new sync rows for " + owner.Account, MessageSource = "UpgradeSyncData" });
            return true;
        }

        private static List<string> ReadFirstColumn(SQLiteConnection connection, string sql, params SQLiteParameter[] values)
        {
            var names = new List<string>();
            using (var cmd = new SQLiteCommand(sql, connection))
            {
                // An empty params array adds nothing, so calls without parameters work unchanged.
                cmd.Parameters.AddRange(values);
                // Every row's first column is read as text, so the query must select a string
                // column first.
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read()) names.Add(reader.GetString(0));
            }
            return names;
        }

        private static void Execute(SQLiteConnection connection, string sql, params SQLiteParameter[] values)
        {
            using (var cmd = new SQLiteCommand(sql, connection))
            {
                cmd.Parameters.AddRange(values);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
