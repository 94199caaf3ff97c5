using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BelnoZo.Business;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>
    /// Shell (066), the client side of the shell extensions, writing shell.db as the business layer changes. The
    /// platform parts it starts on (the overlay control, the filesystem that finds shell.sql) are what the program's
    /// platform supplies; the tests supply them. Off Windows shell.db sits in the overlay's group container.
    /// </summary>
    [Collection("Table databases")]
    public class ShellTests : IClassFixture<BusinessHome>
    {
        public ShellTests(BusinessHome pHome)
        {
            pHome.Use();
        }

        private static string Read(string pDb, string pSql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + pDb))
            using (var command = new SQLiteCommand(pSql, connection))
            {
                connection.Open();
                return command.ExecuteScalar()?.ToString();
            }
        }

        /// <summary>The platform part Utilities' facade for I hands calls to (its plugin factory knows Windows and macOS).</summary>
        private static void UsePlatform<I>(I pPart)
        {
            typeof(Utils.UtilitiesAbstractFactory<I>).GetField("_objConcreteFactory",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, pPart);
        }

        [Fact]
        public void Workspace_status_and_context_menu_settings_reach_shell_db()
        {
            string overlay = "belnozo-test-" + Guid.NewGuid().ToString("N");
            var control = new FakeForm<Utilities.Interfaces.IShellExtensionsControl> { Answer = (name, args) => name == "GetOverlayIdentiefier" ? overlay : null };
            UsePlatform(control.Form);
            UsePlatform(new FakeForm<Utilities.Interfaces.IIpcListener>().Form);
            var filesystem = new FakeForm<IO.Filesystem.IFilesystem> { Answer = (name, args) => name == "GetFilePathFromResources" ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)args[0]) : null };
            IO.Filesystem.Filesystem.Init(filesystem.Form);
            string db = BelnoZo.Business.Settings.ShellDBPath;
            try
            {
                Shell.Provider.Initialize();
                Assert.True(control.Called("StartOverlay"));
                // Shell also listens to the sync engine's process-wide event changes, which other tests' replicas (of
                // workspaces this Shell does not know) raise: detached, as this test does not use them.
                foreach (string name in new[] { "EventsUpdated", "EventsDeleted" })
                {
                    var field = typeof(SyncLib.Client.Replica.EventChanges).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    var handlers = ((Delegate)field.GetValue(null))?.GetInvocationList() ?? new Delegate[0];
                    field.SetValue(null, Delegate.Combine(handlers.Where(h => h.Target?.GetType().Namespace != "Shell.Overlay").ToArray()));
                }

                LocalReplica replica = LocalReplicaFactory.getInstance().Create();
                replica.CurrentPath = "/tmp/Reports";
                LocalReplicaFactory.getInstance().Update(replica);
                BelnoZo.Business.Workspace workspace = WorkspaceFactory.getInstance().Create();
                workspace.Name = "ws-shell-" + overlay;
                workspace.Label = "Reports";
                workspace.LocalReplicaID = replica.ID;
                // A state the overlay shows (a new workspace's WaitingForServer has no overlay).
                workspace.SyncStatus = Sync.SyncState.InSync;
                WorkspaceFactory.getInstance().Update(workspace);
                string row = $"FROM Workspace WHERE Name = '{workspace.Name}'";
                PresentationTests.WaitFor(() => Read(db, "SELECT MountPoint " + row) == "/tmp/Reports", "the workspace got its row");

                workspace.SyncStatus = Sync.SyncState.Syncing;
                PresentationTests.WaitFor(() => Read(db, "SELECT WorkspaceStatus " + row) == ((int)ShellExtension.Data.Status.Syncing).ToString(),
                    "the row took the workspace's status");

                // The setting the folder menu reads (it went to the AllowFolderSync row before).
                SettingFactory.getInstance().updateByName("EnableImportThisFolder", "True");
                Assert.Equal("True", Read(db, "SELECT Value FROM ShellSetting WHERE Name = 'EnableImportThisFolder'"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(db), true);
            }
        }
    }
}
