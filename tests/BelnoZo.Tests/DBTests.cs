/*
 * Tests exercise the generic data layer on a throwaway SQLite file: a minimal Note entity, a
 * BraberiaContext subclass exposing it, and a UnitOfWork subclass wrapping it in a Repository. The
 * constructor creates the schema once per test instance and Dispose deletes the file. Open builds
 * a new context and unit of work, so each using block starts with nothing tracked. Further tests
 * check CustomCountQuery, SqliteHelper's scripted creation and PostgresInfo's parsing.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using DB.Data;
using DB.Data.Connection;
using DB.Models;
using DB.Repository;
using DB.UnifOfWork;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace BelnoZo.Tests
{
    public class DBTests : IDisposable
    {
        /// <summary>
        /// The table name "note" is what the raw SQL in CountQueryMustReturnANumber counts.
        /// </summary>
        [Table("note")]
        public class Note : Entity
        {
            public string Text { get; set; }
        }

        class NoteContext : BraberiaContext
        {
            public NoteContext(ISqlLiteInfo info) : base(info) { }
            public DbSet<Note> Notes { get; set; }
        }

        class NoteUnitOfWork : UnitOfWork
        {
            /// <summary>
            /// The repository is built on the same context the base unit of work saves, so Complete
            /// writes its changes.
            /// </summary>
            public NoteUnitOfWork(NoteContext context) : base(context) { Notes = new Repository<Note>(context); }
            public Repository<Note> Notes { get; }
        }

        /// <summary>
        /// The Guid in the name keeps each test instance's file apart.
        /// </summary>
        readonly SqliteInfo info = new SqliteInfo(Path.Combine(Path.GetTempPath(), "belnozo-db-" + Guid.NewGuid() + ".db"));

        public DBTests()
        {
            using (var context = new NoteContext(info))
                context.Database.EnsureCreated();
        }

        public void Dispose() => File.Delete(info.Database);

        NoteUnitOfWork Open() => new NoteUnitOfWork(new NoteContext(info));

        [Fact]
        public void RepositoryStoresUpdatesAndReadsEntities()
        {
            // The note is kept so its ID can address the same row in the next block.
            var note = new Note { Text = "first" };
            using (var uow = Open())
            {
                uow.Notes.AddRange(new[] { note, new Note { Text = "second" } });
                // Complete returns the number of rows written, here the two added notes.
                Assert.Equal(2, uow.Complete());
            }
            using (var uow = Open())
            {
                // A new, untracked object with the same ID replaces the row's Text; a third unit
                // of work confirms it was saved.
                uow.Notes.Update(new Note { ID = note.ID, Text = "changed" });
                uow.Complete();
            }
            using (var uow = Open())
            {
                Assert.Equal("changed", uow.Notes.Get(note.ID).Text);
                Assert.Equal(1, uow.Notes.Count(n => n.Text == "second"));
                // An unknown key gives null rather than an exception.
                Assert.Null(uow.Notes.Get("missing"));
            }
        }

        [Fact]
        public void DeleteRemovesMatchingRowsAtOnceAndClearEmptiesTheTable()
        {
            using (var uow = Open())
            {
                uow.Notes.AddRange(new[] { new Note { Text = "a" }, new Note { Text = "a" }, new Note { Text = "b" } });
                uow.Complete();
                // Delete takes effect without Complete, returning 2 for the two "a" rows, as the
                // Find right after sees only "b".
                Assert.Equal(2, uow.Notes.Delete(n => n.Text == "a"));
                Assert.Equal(new[] { "b" }, uow.Notes.Find(n => true).Select(n => n.Text));
                uow.Notes.Clear();
                Assert.Equal(0, uow.Notes.Count());
            }
        }

        [Fact]
        public void CountQueryMustReturnANumber()
        {
            using (var context = new NoteContext(info))
            {
                // An empty table gives 0; a query whose result is not a number must throw.
                Assert.Equal(0, context.CustomCountQuery("SELECT COUNT(*) FROM note"));
                Assert.Throws<Exception>(() => context.CustomCountQuery("SELECT 'x'"));
            }
        }

        [Fact]
        public void SqliteHelperCreatesAndSeedsAMissingDatabaseOnce()
        {
            // On Unix the script is read from Resources beside the folder of the assembly.
            string script = Path.Combine(Path.GetDirectoryName(typeof(DB.SqliteHelper).Assembly.Location), "..", "Resources", "seedtest.sql");
            // The Resources folder is created in case it does not exist next to the assembly
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            File.WriteAllLines(script, new[] { "CREATE TABLE t (a INTEGER);", "INSERT INTO t VALUES (1);" });
            var db = new SqliteInfo(info.Database + ".seeded");
            try
            {
                DB.SqliteHelper.CreateSQLiteDataBase(db, "seedtest");
                // A second call must leave the existing database alone: the row count stays 1
                // rather than 2.
                DB.SqliteHelper.CreateSQLiteDataBase(db, "seedtest");
                using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + db.Database))
                {
                    connection.Open();
                    // SQLite returns COUNT(*) as a long, hence 1L.
                    Assert.Equal(1L, new System.Data.SQLite.SQLiteCommand("SELECT COUNT(*) FROM t", connection).ExecuteScalar());
                }
            }
            finally
            {
                File.Delete(script);
                File.Delete(db.Database);
            }
        }

        [Fact]
        public void PostgresConnectionStringIsParsed()
        {
            // From this string, Host is "db", Port is 5433 and dbname becomes Database=braberia in
            // the connection string; a scheme other than pgsql throws NotSupportedException.
            var pg = new PostgresInfo("pgsql:host=db;port=5433;dbname=braberia;user=u;password=p;ssl mode=Require");
            Assert.Equal("db", pg.Host);
            Assert.Equal(5433, pg.Port);
            Assert.Contains("Database=braberia", pg.GetConnectionString());
            Assert.Throws<NotSupportedException>(() => new PostgresInfo("mysql:host=db"));
            // A colon in a value does not cut the string there.
            var colon = new PostgresInfo("pgsql:host=db;password=a:b;port=5433");
            Assert.Equal(("a:b", 5433), (colon.Password, colon.Port));
        }
    }
}
