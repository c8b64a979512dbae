/*
 * Each test gets a fresh temp root holding an empty old install and a new install whose Pos
 * database has been created. Dispose clears the static DatabaseFiles.AppRoot and deletes the root.
 * Tests in the shared "Database" collection do not run in parallel, which keeps them off each
 * other's AppRoot.
 */
using System;
using System.IO;
using PeltaLin.Domain.Objects;
using PeltaLin.Domain.Repositories.Implementations;
using PeltaLin.Domain.Services.Implementations;
using Xunit;

namespace Tests.PosUpdate
{
    /// <summary>The owner repository and the database migration the updater rests on, on SQLite files in a temp folder.</summary>
    [Collection("Database")]
    public class DatabaseRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the GUID gives every test its own folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "posrules-" + Guid.NewGuid().ToString("N"));
        private string New { get { return Path.Combine(root, "new"); } }
        private string Old { get { return Path.Combine(root, "old"); } }

        public DatabaseRulesTests()
        {
            Directory.CreateDirectory(Path.Combine(Old, "PosDB"));
            DatabaseFiles.AppRoot = New;
            // Only the new install gets a Pos database. The old PosDB folder stays empty until a
            // test writes to it.
            DatabaseFiles.CreateIfMissing(Databases.Pos);
        }

        public void Dispose()
        {
            DatabaseFiles.AppRoot = null;
            Directory.Delete(root, true);
        }

        [Fact]
        public void OwnerOfAnInstallWithoutPosDatabaseIsNullAndNothingIsCreated()
        {
            // Reading the owner of the old install with no database file gives null, and no file
            // is created.
            Assert.Null(new OwnerRepository().Get(true, Old));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Old, "PosDB")));
        }

        [Theory]
        [InlineData("create table Other (x text)", null)]
        [InlineData("create table Owner (Account text, Version text)", null)]
        [InlineData("create table Owner (Account text, Version text); insert into Owner values ('acct1', '1.0.0.0')", "acct1 1.0.0.0")]
        public void OwnerIsTheRowOfTheOwnerTable(string sql, string expected)
        {
            // Runs the case's SQL against the old install's Pos database path.
            InstallTests.Execute(OldPos(), sql);

            Owner owner = new OwnerRepository().Get(true, Old);

            // A missing Owner table and an empty Owner table both give null.
            Assert.Equal(expected, owner == null ? null : owner.Account + " " + owner.Version);
        }

        [Fact]
        public void VersionIsStampedOnlyInAnExistingOwnerRow()
        {
            var owners = new OwnerRepository();
            // Fails because the new Owner table has no row yet.
            Assert.False(owners.ModifyApplicationVersion("acct1", "2.0.0.0"));

            InstallTests.Execute(DatabaseFiles.GetPath(Databases.Pos), "insert into Owner values ('acct1', '1.0.0.0')");

            Assert.True(owners.ModifyApplicationVersion("acct1", "2.0.0.0"));
            // Get(false, null) reads the new install's database.
            Assert.Equal("2.0.0.0", owners.Get(false, null).Version);
        }

        [Fact]
        public void UpdateDBReplacesTheRowsAndAddsTheTablesOfTheOldDatabase()
        {
            InstallTests.Execute(DatabaseFiles.GetPath(Databases.Pos), "insert into Owner values ('fresh', null)");
            InstallTests.Execute(OldPos(), "create table Owner (Account text, Version text, Gone text); insert into Owner values ('acct1', '1.0.0.0', 'x');"
                + " create table LocalOrder (id integer primary key, total real); insert into LocalOrder values (1, 9.5)");

            // The old row replaces 'fresh' even though the old table has an extra column.
            // LocalOrder, which only the old database has, is added with its rows.
            Assert.True(new SystemServices().UpdateDB(Old, New, Databases.Pos));

            Assert.Equal("acct1 1.0.0.0", InstallTests.Scalar(DatabaseFiles.GetPath(Databases.Pos), "select group_concat(Account || ' ' || Version) from Owner"));
            Assert.Equal("9.5", InstallTests.Scalar(DatabaseFiles.GetPath(Databases.Pos), "select total from LocalOrder"));
        }

        [Fact]
        public void UpdateDBWithoutOldDatabaseSucceedsAndChangesNothing()
        {
            // With no old Sync database the call still returns true and creates no new file.
            Assert.True(new SystemServices().UpdateDB(Old, New, Databases.Sync));
            Assert.False(File.Exists(DatabaseFiles.GetPath(Databases.Sync)));
        }

        [Fact]
        public void FailingUpdateDBReturnsFalseAndLeavesTheNewDatabaseAsItWas()
        {
            // LocalOrder comes first and is carried; then the old Owner row breaks the new "not null".
            InstallTests.Execute(OldPos(), "create table LocalOrder (id integer primary key, total real); insert into LocalOrder values (1, 9.5);"
                + " create table Owner (Account text, Version text); insert into Owner values (null, '1.0.0.0')");

            Assert.False(new SystemServices().UpdateDB(Old, New, Databases.Pos));

            // LocalOrder had already been copied when the update failed, so its absence shows the
            // whole update was undone.
            Assert.Equal("0", InstallTests.Scalar(DatabaseFiles.GetPath(Databases.Pos), "select count(*) from sqlite_master where name = 'LocalOrder'"));
        }

        private string OldPos()
        {
            // Pos database path under the old install root.
            return DatabaseFiles.GetPath(Databases.Pos, Old);
        }
    }
}
