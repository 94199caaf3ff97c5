/*
 * Tests small utility classes one by one: encryption, wildcard matching, form validators,
 * time-based one-time passwords, SQLite-backed Table and CachedFactory storage, the macOS shell
 * database context, a file tail and platform facades. The Table and CachedFactory tests first call
 * useNewDatabases, which makes a fresh roaming and local SQLite database and points Table's
 * process-wide locations at them. The shell tests go through ShellDataContextOSX.Init, then its
 * shared Instance, and read results back with count or a direct query.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Utilities;
using Xunit;

namespace BelnoZo.Tests
{
    [Collection("Table databases")] // Table's database files are process-wide: tests that set them run one at a time.
    public class UtilitiesTests
    {
        // As the program does at start: class loggers exist before Table takes its own.
        public UtilitiesTests() => Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());

        /// <summary>
        /// Empty subclass of Table; the tests give it a Note table in each database.
        /// </summary>
        private class NoteTable : Table
        {
        }

        [Fact]
        public void Crypter_round_trips_text_with_a_password_and_rejects_another_password()
        {
            // Encrypts with the password "pass word"; the result must differ from the plain text.
            string cipher = Crypter.encrypt("workspace key", "pass word");

            Assert.NotEqual("workspace key", cipher);
            Assert.Equal("workspace key", Crypter.decrypt(cipher, "pass word"));
            // ThrowsAny accepts CryptographicException or any subclass of it.
            Assert.ThrowsAny<CryptographicException>(() => Crypter.decrypt(cipher, "other"));
        }

        [Fact]
        public void Wildcard_matches_star_and_question_mark_and_nothing_else()
        {
            // Assert.Matches takes a Regex, so a Wildcard is used as one. In "*.t?t" the "?"
            // stands for exactly one character: "txt" fits, while "text" has two characters
            // between the t's and fails.
            var wildcard = new Wildcard("*.t?t");
            Assert.Matches(wildcard, "notes.txt");
            Assert.DoesNotMatch(wildcard, "notes.text");
            // Regex characters in the pattern such as "+" and "(" are literal, so "aab(1).doc"
            // fails because "+" does not repeat the "a".
            Assert.Matches(new Wildcard("a+b(1)*"), "a+b(1).doc");
            Assert.DoesNotMatch(new Wildcard("a+b(1)*"), "aab(1).doc");
        }

        [Fact]
        public void Validators_accept_and_reject_form_input()
        {
            Assert.True(EmailValidator.Validate("ann@example.com"));
            // A space in the local part is rejected.
            Assert.False(EmailValidator.Validate("ann smith@example.com"));
            Assert.False(PasswordValidator.Validate("12345"));
            Assert.True(WorkspaceLabelValidator.Validate("team-docs"));
            // A label that starts with a hyphen is rejected, while "team-docs" passes.
            Assert.False(WorkspaceLabelValidator.Validate("-docs"));
        }

        [Fact]
        public void GoogleAuthenticator_gives_the_RFC6238_code_and_checks_the_current_one()
        {
            // RFC 6238 SHA-1 test key "12345678901234567890" in Base32.
            const string secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";
            var epoch = GoogleAuthenticator.UNIX_EPOCH;
            // With a 30-second step counted from the Unix epoch, 59 s gives counter 1 and
            // 1111111109 s gives counter 37037036 (1111111109 / 30 rounded down). The second call
            // asks for 6 digits and keeps the leading zero.
            Assert.Equal("94287082", GoogleAuthenticator.GetPassword(secret, epoch.AddSeconds(59), epoch, 30, 8));
            Assert.Equal("081804", GoogleAuthenticator.GetPassword(secret, epoch.AddSeconds(1111111109), epoch, 30, 6));

            // Checked against the password for the current time.
            Assert.True(GoogleAuthenticator.IsValid(secret, GoogleAuthenticator.GetPassword(secret)));
            // A secret of a single space gives null rather than a code.
            Assert.Null(GoogleAuthenticator.GetPassword(" "));
        }

        /// <summary>
        /// Business subclass whose Text property reads and writes the "Text" entry of its data
        /// dictionary.
        /// </summary>
        private class Note : Utilities.Business
        {
            public Note(Dictionary<string, string> pData) : base(pData)
            {
            }

            public string Text { get => Data["Text"]; set => Data["Text"] = value; }
        }

        /// <summary>
        /// Factory for Note with nothing added; its caching and events come from CachedFactory.
        /// </summary>
        private class NoteFactory : CachedFactory<Note>
        {
        }

        // A roaming and a local database holding the two halves of the Note table, as Table expects them.
        private static void useNewDatabases()
        {
            // A fresh folder per call, so each test starts with empty tables.
            string dir = Path.Combine(Path.GetTempPath(), "utilities-table-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string roaming = Path.Combine(dir, "roaming.db"), local = Path.Combine(dir, "local.db");
            // The roaming table holds ID and Text; the local one holds LocalID,
            // LocalCreationDstamp and Pinned.
            createDatabase(roaming, "CREATE TABLE Note (ID TEXT PRIMARY KEY, Text TEXT)");
            createDatabase(local, "CREATE TABLE Note (LocalID TEXT PRIMARY KEY, LocalCreationDstamp TEXT, Pinned TEXT)");
            // Setting the roaming location to a file that does not exist throws exactly Exception;
            // the real location is set afterwards.
            Assert.Throws<Exception>(() => Table.RoamingDatabaseLocation = Path.Combine(dir, "missing.db"));
            Table.RoamingDatabaseLocation = roaming;
            Table.LocalDatabaseLocation = local;
        }

        private static void createDatabase(string path, string sql)
        {
            // CreateFile makes an empty database file, and the one statement then creates its
            // table.
            SQLiteConnection.CreateFile(path);
            using (var connection = new SQLiteConnection("Data Source=" + path))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Table_stores_a_row_in_the_roaming_and_local_database_and_reads_it_back()
        {
            useNewDatabases();
            var table = new NoteTable();
            var id = Guid.NewGuid();

            // The first update writes the roaming columns and the local Pinned value.
            table.update(new Dictionary<string, string> { { "ID", id.ToString() }, { "Text", "first" }, { "Pinned", "True" } });
            // The second update has the same ID but no Pinned, and changes only Text.
            table.update(new Dictionary<string, string> { { "ID", id.ToString() }, { "Text", "second" } });

            var row = table.getByID(id);
            Assert.Equal("second", row["Text"]);
            // Pinned from the first update survives the second.
            Assert.Equal("True", row["Pinned"]);
            // LocalCreationDstamp is filled in although no update supplied it.
            Assert.NotEqual("", row["LocalCreationDstamp"]);
            // Two updates of one ID leave one row.
            Assert.Single(table.getAll());
            // An unknown ID gives a row whose ID is empty rather than null.
            Assert.Equal("", new NoteTable().getByID(Guid.NewGuid())["ID"]);
        }

        [Fact]
        public void CachedFactory_keeps_objects_in_their_table_and_raises_its_events()
        {
            useNewDatabases();
            var factory = new NoteFactory();
            var updated = new List<Note>();
            var deleted = new List<Note>();
            factory.ObjectsUpdated += list => updated.AddRange(list);
            factory.ObjectsDeleted += list => deleted.AddRange(list);

            // Create gives a new Note; Update stores it and raises ObjectsUpdated with it.
            var note = factory.Create();
            note.Text = "hello";
            factory.Update(note);
            // Clears the static cache, so GetAll must rebuild objects from the table.
            CachedFactory.clearCache();

            var stored = Assert.Single(factory.GetAll());
            // The stored note is therefore a new instance with the same ID and text.
            Assert.NotSame(note, stored);
            Assert.Equal(note.ID, stored.ID);
            Assert.Equal("hello", stored.Text);
            factory.Delete(stored);
            // After Delete, a new factory finds no rows.
            Assert.Empty(new NoteFactory().GetAll());
            // Each event received exactly the one note it concerned.
            Assert.Equal(new[] { note }, updated);
            Assert.Equal(new[] { stored }, deleted);
        }

        [Fact]
        public void ShellDataContextOSX_creates_the_shell_database_saves_changes_and_cleans_up()
        {
            string dir = Path.Combine(Path.GetTempPath(), "utilities-shell-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "shell.db"), script = Path.Combine(dir, "shell.sql");
            // A script with the four tables the context uses.
            File.WriteAllLines(script, new[]
            {
                "CREATE TABLE Workspace (Name TEXT PRIMARY KEY, MountPoint TEXT, WorkspaceStatus INTEGER, IsFreshImport INTEGER);",
                "CREATE TABLE Ignore (WorkspaceID TEXT, Pattern TEXT);",
                "CREATE TABLE PathStatus (WorkspaceID TEXT, SyncPath TEXT, SyncPathStatus INTEGER);",
                "CREATE TABLE ShellSetting (Name TEXT PRIMARY KEY, Value TEXT);",
            });
            int saved = 0;
            EventHandler onSaved = (o, e) => saved++;

            // Init creates the database at db from the script and returns true on success;
            // Instance is used only after it.
            Assert.True(ShellDataContextOSX.Init(db, script));
            var context = ShellDataContextOSX.Instance;
            context.Workspaces.Add(new ShellExtension.Data.Workspace { Name = "Team", MountPoint = "/Volumes/Team" });
            context.ShellSettings.Add(new ShellExtension.Data.ShellSetting { Name = "AllowFolderSync", Value = "True" });
            // ChangesSaved is static, so the handler is removed in finally to keep it away from
            // other tests.
            ShellDataContextOSX.ChangesSaved += onSaved;
            try { context.SaveChanges(); } finally { ShellDataContextOSX.ChangesSaved -= onSaved; }

            // One save raised the event once.
            Assert.Equal(1, saved);
            Assert.Equal(1L, count(db, "Workspace"));
            // CleanUp empties Workspace but leaves the ShellSetting rows.
            ShellDataContextOSX.CleanUp();
            Assert.Equal(0L, count(db, "Workspace"));
            Assert.Equal(1L, count(db, "ShellSetting"));
        }

        /// <summary>A new shell database made by the client's create script (shell.sql); returns its file.</summary>
        private static string initShellDb()
        {
            string dir = Path.Combine(Path.GetTempPath(), "utilities-shell-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "shell.db");
            // Uses the shell.sql copied next to the test assembly.
            Assert.True(ShellDataContextOSX.Init(db, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shell.sql")));
            return db;
        }

        [Fact]
        public void ShellDataContextOSX_saves_again_after_a_save_that_failed()
        {
            string db = initShellDb();
            var context = ShellDataContextOSX.Instance;
            // The same workspace name twice: its second insert fails and that save writes nothing.
            context.Workspaces.Add(new ShellExtension.Data.Workspace { Name = "Twice", MountPoint = "/Volumes/Twice" });
            context.Workspaces.Add(new ShellExtension.Data.Workspace { Name = "Twice", MountPoint = "/Volumes/Twice" });
            // This save fails on the duplicate name.
            context.SaveChanges();

            context.ShellSettings.Add(new ShellExtension.Data.ShellSetting { Name = "ShowOverlays", Value = "True" });
            // A later save of a new setting still goes through.
            context.SaveChanges();

            // One row: the setting was written after the failed save.
            Assert.Equal(1L, count(db, "ShellSetting"));
        }

        [Fact]
        public void ShellDataContextOSX_deletes_the_rows_of_a_cleared_list()
        {
            string db = initShellDb();
            var context = ShellDataContextOSX.Instance;
            context.PathStatuses.Add(new ShellExtension.Data.PathStatus { WorkspaceID = "Team", SyncPath = "a.txt" });
            context.SaveChanges();
            Assert.Equal(1L, count(db, "PathStatus"));

            // Clearing the list and saving deletes the rows that were in it.
            context.PathStatuses.Clear();
            context.SaveChanges();

            Assert.Equal(0L, count(db, "PathStatus"));
        }

        [Fact]
        public void ShellDataContextOSX_saves_an_edited_ignore_pattern()
        {
            string db = initShellDb();
            var context = ShellDataContextOSX.Instance;
            var ignore = new ShellExtension.Data.Ignore("Team", @"\.tmp$");
            context.Ignores.Add(ignore);
            context.SaveChanges();

            // An edit to a tracked ignore's Pattern property is written by the next save.
            ignore.Pattern = @"\.bak$";
            context.SaveChanges();

            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand("SELECT Pattern FROM Ignore", connection))
            {
                connection.Open();
                // Read back straight from the database file.
                Assert.Equal(@"\.bak$", command.ExecuteScalar());
            }
        }

        [Fact]
        public void ShellDataContextOSX_deletes_an_ignore_of_every_workspace()
        {
            string db = initShellDb();
            var context = ShellDataContextOSX.Instance;
            // An ignore with no WorkspaceID set.
            var ignore = new ShellExtension.Data.Ignore { Pattern = @"\.part$" };
            context.Ignores.Add(ignore);
            context.SaveChanges();
            Assert.Equal(1L, count(db, "Ignore"));

            // Removing it and saving deletes the row even though it has no workspace.
            context.Ignores.Remove(ignore);
            context.SaveChanges();

            Assert.Equal(0L, count(db, "Ignore"));
        }

        /// <summary>
        /// Returns the row count of the given table in db; the table name is joined into the SQL,
        /// and each caller passes one of the fixed table names.
        /// </summary>
        private static long count(string db, string table)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand("SELECT COUNT(*) FROM " + table, connection))
            {
                connection.Open();
                return (long)command.ExecuteScalar();
            }
        }

        [Fact]
        public void Tail_raises_the_text_appended_after_run()
        {
            string file = Path.GetTempFileName();
            // Content that exists before run and must not be raised.
            File.WriteAllText(file, "old line\n");
            var tail = new Utilities.IO.Tail(file);
            var received = new List<string>();
            var seen = new ManualResetEventSlim();
            // The handler may run on another thread, so the list is locked and the event is set to
            // signal the waiting test.
            tail.tail += (sender, e) => { lock (received) received.Add(e.Tail); seen.Set(); };

            // After run, only text appended later is raised.
            tail.run();
            File.AppendAllText(file, "new line\n");
            // Waits up to 10 seconds for the appended text.
            Assert.True(seen.Wait(TimeSpan.FromSeconds(10)));
            tail.stop();

            // The old line was never raised, and the new line arrived in one piece with its
            // newline.
            Assert.Equal(new[] { "new line\n" }, received);
        }

        [Fact]
        public void Platform_facades_refuse_a_platform_without_a_plugin()
        {
            // Checked only on Linux; on other platforms the test returns at once.
            if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Linux) return;

            Assert.False(SendMessage.CanSendMessage);
            // Opening a link throws NotSupportedException there.
            Assert.Throws<NotSupportedException>(() => Browser.go("http://127.0.0.1/"));
        }
    }
}
