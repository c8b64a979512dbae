using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace PeltaLin.Domain.Objects
{
    /// <summary>Where each database lives under an application folder, and the creation of its tables.</summary>
    public static class DatabaseFiles
    {
        public const string DBFolder = "PosDB";

        private static string appRoot;

        /// <summary>The application folder: the running program's folder unless set (tests, examples).</summary>
        public static string AppRoot
        {
            get { return appRoot ?? AppDomain.CurrentDomain.BaseDirectory; }
            set { appRoot = value; }
        }

        /// <summary>The file of a database under <paramref name="appPath"/> (default <see cref="AppRoot"/>).</summary>
        public static string GetPath(Databases db, string appPath = null)
        {
            string root = appPath ?? AppRoot;
            switch (db)
            {
                case Databases.Setup: return Path.Combine(root, "Setup.db");
                case Databases.Sync: return Path.Combine(root, DBFolder, "Sync.db");
                case Databases.Pos:
                case Databases.AllData: return Path.Combine(root, DBFolder, "PosDB.db");
                default: throw new ArgumentOutOfRangeException("db");
            }
        }

        /// <summary>An open connection; AllData is the Pos database with the Sync database attached as "sync".</summary>
        public static SQLiteConnection Open(Databases db, string appPath = null)
        {
            var connection = new SQLiteConnection("Data Source=" + GetPath(db, appPath));
            connection.Open();
            if (db == Databases.AllData)
            {
                using (var cmd = new SQLiteCommand("attach database @file as sync", connection))
                {
                    cmd.Parameters.AddWithValue("@file", GetPath(Databases.Sync, appPath));
                    cmd.ExecuteNonQuery();
                }
            }
            return connection;
        }

        /// <summary>Creates the database file and its tables (schema resource PeltaLin.Schema.&lt;db&gt;.sql) when missing.</summary>
        public static void CreateIfMissing(Databases db, string appPath = null)
        {
            if (db == Databases.AllData)
            {
                CreateIfMissing(Databases.Pos, appPath);
                CreateIfMissing(Databases.Sync, appPath);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(GetPath(db, appPath)));
            string sql;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PeltaLin.Schema." + db + ".sql"))
            using (var reader = new StreamReader(stream))
                sql = reader.ReadToEnd();
            using (SQLiteConnection connection = Open(db, appPath))
            using (var cmd = new SQLiteCommand(sql, connection))
                cmd.ExecuteNonQuery();
        }
    }
}
