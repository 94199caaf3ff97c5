/*
 * Entity Framework Core context over a local SQLite file holding workspaces, ignores, path
 * statuses and shell settings. Init must run before any context is used, since every connection
 * string is built from the static database location it sets. Init resets the file's schema from a
 * statements file and then empties the per-workspace tables, and every SaveChanges across all
 * instances runs under one static lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Logging;

namespace Shell
{
    public class ShellDataContext : DbContext
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ShellDataContext));

        private static ShellDataContext _instance;
        private static string _dbLocation;

        /// <summary>
        /// Lazily creates one shared context on first access; it connects to whatever location Init
        /// has set by then.
        /// </summary>
        public static ShellDataContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShellDataContext();
                }

                return _instance;
            }
        }

        public static void Init(string dbLocation, string createStatementsLocation)
        {
            _dbLocation = dbLocation;
            // A missing file is created empty and opened once, so there is no schema to drop.
            if (!File.Exists(_dbLocation))
            {
                File.Create(_dbLocation).Close();
                using (SqliteConnection connection = new SqliteConnection())
                {
                    SqliteConnectionStringBuilder scsb = new SqliteConnectionStringBuilder();
                    scsb.DataSource = _dbLocation;
                    connection.ConnectionString = scsb.ConnectionString;
                    connection.Open();
                }
            }
            else
            {
                // An existing file has its four tables dropped so the create statements below
                // start from nothing; if that fails, the file is deleted, recreated empty and the
                // same drops run again, which on an empty file change nothing.
                using (SqliteConnection con = new SqliteConnection() { ConnectionString = ConnectionString })
                {
                    try
                    {
                        con.Open();
                        var commands = new List<string> {
                        "PathStatus",
                        "ShellSetting",
                        "Ignore",
                        "Workspace"
                        }.Select<string, string>(s => $"DROP TABLE IF EXISTS {s}")
                        .Select(cmdText => new SqliteCommand(cmdText, con));

                        foreach (var command in commands)
                        {
                            command.ExecuteNonQuery();
                            command.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        con.Close();
                        File.Delete(_dbLocation);

                        File.Create(_dbLocation).Close();

                        con.Open();
                        var commands = new List<string> {
                        "PathStatus",
                        "ShellSetting",
                        "Ignore",
                        "Workspace"
                        }.Select<string, string>(s => $"DROP TABLE IF EXISTS {s}")
                        .Select(cmdText => new SqliteCommand(cmdText, con));

                        foreach (var command in commands)
                        {
                            command.ExecuteNonQuery();
                            command.Dispose();
                        }
                    }
                    finally
                    {
                        con?.Dispose();
                    }
                }
            }

            //Create the DB
            using (SqliteConnection con = new SqliteConnection() { ConnectionString = ConnectionString })
            {
                try
                {
                    con.Open();
                    // Each line of the statements file runs as its own command, so every statement
                    // must sit on a single line; a failing line throws out of Init.
                    foreach (SqliteCommand command in File.ReadAllLines(createStatementsLocation).Select(cmdText => new SqliteCommand(cmdText, con)))
                    {
                        command.ExecuteNonQuery();
                        command.Dispose();
                    }
                }
                finally
                {
                    con?.Dispose();
                }
            }

            //Try to open DB
            try
            {
                // Checks that the database opens with the normal connection string, retrying once
                // with a freshly built one if it throws; a second failure leaves Init with the
                // exception.
                using (SqliteConnection con = new SqliteConnection())
                {
                    con.ConnectionString = ConnectionString;
                    con.Open();
                }
            }
            catch
            {
                using (SqliteConnection con = new SqliteConnection())
                {
                    SqliteConnectionStringBuilder scsb = new SqliteConnectionStringBuilder();
                    scsb.DataSource = _dbLocation;
                    con.ConnectionString = scsb.ConnectionString;
                    con.Open();
                }
            }

            _dbLocation = dbLocation;//Save value

            CleanUp();
        }

        /// <summary>
        /// Deletes every Workspace and PathStatus row and each Ignore row tied to a workspace,
        /// keeping ignores whose WorkspaceID is null. It uses its own short-lived context, and the
        /// changes go through the locked SaveChanges below.
        /// </summary>
        public static void CleanUp()
        {
            using (ShellDataContext context = new ShellDataContext())
            {
                context.Workspace.RemoveRange(context.Workspace);
                context.PathStatus.RemoveRange(context.PathStatus);
                context.Ignore.RemoveRange(context.Ignore.Where(i => i.WorkspaceID != null));
                context.SaveChanges();
            }
        }

        private static string ConnectionString
        {
            get
            {
                SqliteConnectionStringBuilder scsb = new SqliteConnectionStringBuilder();
                scsb.DataSource = _dbLocation;
                return scsb.ConnectionString;
            }
        }

        /// <summary>
        /// Every context, shared or not, connects to the location Init stored.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder pOptionsBuilder)
        {
            pOptionsBuilder.UseSqlite(ConnectionString);
        }

        /// <summary>
        /// Keys: a workspace by name, an ignore by workspace and pattern, a path status by
        /// workspace and path, a setting by name, so the same pattern or path may appear once per
        /// workspace.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ShellExtension.Data.Workspace>().HasKey(w => new { w.Name });
            modelBuilder.Entity<ShellExtension.Data.Ignore>().HasKey(i => new { i.WorkspaceID, i.Pattern });
            modelBuilder.Entity<ShellExtension.Data.PathStatus>().HasKey(p => new { p.WorkspaceID, p.SyncPath });
            modelBuilder.Entity<ShellExtension.Data.ShellSetting>().HasKey(s => new { s.Name });
        }

        public DbSet<ShellExtension.Data.Workspace> Workspace
        {
            get;
            set;
        }

        public DbSet<ShellExtension.Data.Ignore> Ignore
        {
            get;
            set;
        }

        public DbSet<ShellExtension.Data.PathStatus> PathStatus
        {
            get;
            set;
        }

        public DbSet<ShellExtension.Data.ShellSetting> ShellSetting
        {
            get;
            set;
        }

        public static event EventHandler ChangesSaved;

        /// <summary>
        /// Static, so saves from all context instances, including the shared one and those made in
        /// CleanUp, run one at a time.
        /// </summary>
        private static readonly object LOCK = new object();

        /// <summary>
        /// Returns the count EF reports and raises ChangesSaved only when the save succeeds; on an
        /// exception it logs, does not rethrow, and returns -1, so callers must check the result to
        /// detect failure.
        /// </summary>
        public override int SaveChanges()
        {
            int check = -1;
            lock (LOCK)
            {
                try
                {
                    check = base.SaveChanges();
                    ChangesSaved?.Invoke(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    log.Error("Exception occurred while saving context", ex);
                }
            }

            return check;
        }
    }
}
