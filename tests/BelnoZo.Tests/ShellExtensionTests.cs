using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using BelnoZo.Branding;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using ShellExtension.Base;
using ShellExtension.Data;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>
    /// A shell.db made by the client's create script (shell.sql) and filled the way Shell (066) fills it, found by the
    /// extensions through the ConfigLocation policy, with a running process named as the client.
    /// </summary>
    public class ShellDbFixture : IDisposable
    {
        public const string Mount = @"C:\Sync\";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "shellext-" + Guid.NewGuid().ToString("N"));
        private readonly Process client;
        private readonly string policyKey = @"Software\Policies\" + BrandSettings.PolicyRegPath;

        public ShellDbFixture()
        {
            Directory.CreateDirectory(Dir);
            using (var key = Registry.CurrentUser.CreateSubKey(policyKey))
                key.SetValue("ConfigLocation", Dir);

            foreach (var line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shell.sql")))
                Run(line);
            Run("INSERT INTO Workspace (Name, MountPoint, WorkspaceStatus, IsFreshImport) VALUES ($0, $1, $2, 0)", "ws", Mount, Status.InSync);
            Run("INSERT INTO Workspace (Name, MountPoint, WorkspaceStatus, IsFreshImport) VALUES ($0, $1, $2, 0)", "off", @"D:\Off", Status.UserDisconnected);
            Run("INSERT INTO Workspace (Name, MountPoint, WorkspaceStatus, IsFreshImport) VALUES ($0, $1, $2, 0)", "unix", Path.Combine(Dir, "unix"), Status.InSync);
            Run("INSERT INTO Ignore (WorkspaceID, Pattern) VALUES ('', $0)", @"\.tmp$");
            var exe = Path.Combine(Dir, BrandSettings.AppExeName);
            File.Copy("/bin/sleep", exe);
            client = Process.Start(exe, "300");
        }

        /// <summary>Writes a path status as DBWriter.SetPathStatusAsync does: the Overlay name parsed into Status, upserted.</summary>
        public void SetPathStatus(string syncPath, string overlay)
        {
            Run(@"INSERT INTO PathStatus (WorkspaceID, SyncPath, SyncPathStatus) VALUES ($0, $1, $2)
                  ON CONFLICT(WorkspaceID, SyncPath) DO UPDATE SET SyncPathStatus = excluded.SyncPathStatus;",
                "ws", syncPath, (Status)Enum.Parse(typeof(Status), overlay));
        }

        private void Run(string sql, params object[] args)
        {
            using (var con = new SqliteConnection("Data Source=" + Path.Combine(Dir, "shell.db")))
            {
                con.Open();
                var cmd = con.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("$" + i, args[i] is Status s ? (int)s : args[i]);
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            client.Kill();
            client.Dispose();
            using (var key = Registry.CurrentUser.OpenSubKey(policyKey, true))
                key?.DeleteValue("ConfigLocation", false);
            Directory.Delete(Dir, true);
        }
    }

    public class ShellExtensionTests : IClassFixture<ShellDbFixture>
    {
        private readonly ShellDbFixture db;

        public ShellExtensionTests(ShellDbFixture db)
        {
            this.db = db;
        }

        private static readonly Overlaybase[] Overlays =
        {
            new ShellExtension.Syncing.SyncingOverlay(), new ShellExtension.WaitingForSync.WaitingForSyncOverlay(),
            new ShellExtension.Locked.LockedOverlay(), new ShellExtension.InSync.InSyncOverlay(),
            new ShellExtension.Ignored.IgnoredOverlay(), new ShellExtension.Disconnected.DisconnectedOverlay(),
            new ShellExtension.Error.ErrorOverlay()
        };

        private static string[] Showing(string path)
        {
            var canShow = typeof(Overlaybase).GetMethod("CanShowOverlay", BindingFlags.NonPublic | BindingFlags.Instance);
            return Overlays.Where(o => (bool)canShow.Invoke(o, new object[] { path, SharpShell.Interop.FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL }))
                .Select(o => o.GetType().Name).ToArray();
        }

        [Fact]
        public void Each_status_the_client_writes_shows_its_own_overlay_and_no_other()
        {
            db.SetPathStatus(@"docs\a.txt", "Syncing");
            db.SetPathStatus(@"docs\b.txt", "NotInSync");
            db.SetPathStatus(@"docs\c.txt", "Locked");
            db.SetPathStatus(@"docs\d.txt", "Error");

            Assert.Equal(new[] { "SyncingOverlay" }, Showing(ShellDbFixture.Mount + @"docs\a.txt"));
            Assert.Equal(new[] { "WaitingForSyncOverlay" }, Showing(ShellDbFixture.Mount + @"docs\b.txt"));
            Assert.Equal(new[] { "LockedOverlay" }, Showing(ShellDbFixture.Mount + @"docs\c.txt"));
            Assert.Equal(new[] { "ErrorOverlay" }, Showing(ShellDbFixture.Mount + @"docs\d.txt"));
            Assert.Equal(new[] { "InSyncOverlay" }, Showing(ShellDbFixture.Mount + @"docs\e.txt"));
            Assert.Equal(new[] { "IgnoredOverlay" }, Showing(ShellDbFixture.Mount + @"docs\e.tmp"));
            Assert.Equal(new[] { "DisconnectedOverlay" }, Showing(@"D:\Off"));
            Assert.Empty(Showing(@"E:\elsewhere\x.txt"));
        }

        [Fact]
        public void A_folder_takes_the_highest_status_below_it()
        {
            db.SetPathStatus(@"deep\x\1.txt", "Locked");
            db.SetPathStatus(@"deep\x\2.txt", "NotInSync");

            Assert.Equal(Status.Locked, Overlaybase.GetPathStatus(ShellDbFixture.Mount + "deep"));
        }

        [Fact]
        public void The_file_menu_shows_only_inside_a_workspace()
        {
            var inside = Path.Combine(db.Dir, "unix", "a.txt");
            Assert.True(CanShowMenu(new ShellExtension.ContextMenu.FileContextMenu(), inside));
            Assert.False(CanShowMenu(new ShellExtension.ContextMenu.FileContextMenu(), Path.Combine(db.Dir, "a.txt")));
        }

        private static bool CanShowMenu(SharpShell.SharpContextMenu.SharpContextMenu menu, string path)
        {
            typeof(SharpShell.SharpContextMenu.SharpContextMenu).GetProperty("SelectedItemPaths").SetValue(menu, new[] { path });
            return (bool)menu.GetType().GetMethod("CanShowMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null);
        }
    }
}
