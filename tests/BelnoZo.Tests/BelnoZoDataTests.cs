/*
 * Tests SyncPathTable's ancestor, descendant and delete queries on the queue of paths waiting to
 * sync. Every test calls useDatabases to create new SQLite files holding only the columns these
 * queries need, and points Table at them. Rows go in through SyncPathTable's own update, and paths
 * are joined with the platform's separator.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using BelnoZo.Data;
using Utilities;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>
    /// BusinessTests also sets Table's static database locations; running in the same collection
    /// keeps either class from switching them in the middle of the other's test.
    /// </summary>
    [Collection("Table databases")]
    public class BelnoZoDataTests
    {
        public BelnoZoDataTests() => Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());

        private static string sep => Path.DirectorySeparatorChar.ToString();

        // roaming.db with the Workspace table, local.db with the SyncPath queue, as SyncPathTable reads them.
        private static void useDatabases()
        {
            string dir = Path.Combine(Path.GetTempPath(), "belnozo-data-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string roaming = Path.Combine(dir, "roaming.db"), local = Path.Combine(dir, "local.db");
            run(roaming, "CREATE TABLE Workspace (ID TEXT PRIMARY KEY, Name TEXT)");
            run(local, "CREATE TABLE SyncPath (ID TEXT PRIMARY KEY, WorkspaceID TEXT, FileName TEXT, Status TEXT, SyncDirection TEXT, Type TEXT, HighPriority TEXT)");
            Table.RoamingDatabaseLocation = roaming;
            Table.LocalDatabaseLocation = local;
        }

        private static void run(string path, string sql)
        {
            // CreateFile makes a new empty file, so each database holds exactly the one table the
            // statement creates.
            SQLiteConnection.CreateFile(path);
            using (var connection = new SQLiteConnection("Data Source=" + path))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every row is queued as "ToSync" and not high priority. A type of "FailedPath" marks the
        /// failed rows that the non-failed queries leave out.
        /// </summary>
        private static void add(string ws, string path, string direction, string type = "LocalChange")
        {
            SyncPathTable.getInstance().update(new Dictionary<string, string> {
                { "ID", Guid.NewGuid().ToString() }, { "WorkspaceID", ws }, { "FileName", path }, { "Status", "ToSync" },
                { "SyncDirection", direction }, { "Type", type }, { "HighPriority", "False" } });
        }

        [Fact]
        public void SyncPathTable_finds_the_nearest_queued_ancestor_and_counts_only_descendants()
        {
            useDatabases();
            string ws = Guid.NewGuid().ToString();
            add(ws, "a", "TwoWay");
            add(ws, "a" + sep + "b", "TwoWay");
            add(ws, "a" + sep + "b" + sep + "c.txt", "TwoWay");
            add(ws, "a" + sep + "bc.txt", "TwoWay");
            add(ws, "a" + sep + "b" + sep + "d.txt", "ServerToClient", "FailedPath");
            var table = SyncPathTable.getInstance();

            // Both "a" and "a/b" are queued, and the nearest one, "a/b", is expected.
            Assert.Equal("a" + sep + "b", table.getParentPath(ws, "a" + sep + "b" + sep + "new.txt")["FileName"]);
            Assert.Null(table.getParentPath(ws, "z" + sep + "x.txt"));
            // "a/bc.txt" shares the prefix "a/b" but is no child of it; d.txt is queued in the other direction.
            Assert.Equal(1, table.getChildPathCount(ws, "a" + sep + "b", "TwoWay"));
            // Counts "a/b", "a/b/c.txt" and "a/bc.txt", which makes 3; "a/b/d.txt" is left out
            // because it is failed and queued ServerToClient.
            Assert.Equal(3, table.getNonFailedChildrenByWorkspaceAndDirection(ws, "a", "TwoWay").Count);
            Assert.Empty(table.getNonFailedChildrenByWorkspaceAndDirection(ws, "a", "ServerToClient"));
        }

        /// <summary>
        /// In SQL LIKE an underscore matches any one character; this test checks that "a_b" is
        /// matched literally, so "axb/d.txt" survives the delete.
        /// </summary>
        [Fact]
        public void SyncPathTable_deletes_the_children_of_a_folder_with_an_underscore_only()
        {
            useDatabases();
            string ws = Guid.NewGuid().ToString();
            add(ws, "a_b" + sep + "c.txt", "TwoWay");
            add(ws, "axb" + sep + "d.txt", "TwoWay");
            var table = SyncPathTable.getInstance();

            table.deleteNonFailedChildrenByWorkspaceAndDirection(ws, "a_b", "TwoWay");
            Assert.Equal(0, table.getChildPathCount(ws, "a_b", "TwoWay"));
            Assert.Equal(1, table.getChildPathCount(ws, "axb", "TwoWay"));
        }
    }
}
