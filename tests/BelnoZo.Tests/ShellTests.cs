using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

                // The setting the folder menu reads.
                SettingFactory.getInstance().updateByName("EnableImportThisFolder", "True");
                Assert.Equal("True", Read(db, "SELECT Value FROM ShellSetting WHERE Name = 'EnableImportThisFolder'"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(db), true);
            }
        }

        /// <summary>
        /// Each context-menu item (050) sends its action on the per-user queue the client listens to (MSMQ; under Mono
        /// a RabbitMQ broker on localhost, which .ci/run starts), and the client's queue listener (107) hands it to
        /// Shell's action handler (066). Mono's MessageQueue never raises ReceiveCompleted, so the test takes each
        /// message off the queue and reads it as the listener's receive loop does; the listener's window (a Form,
        /// which forwards the event) is the platform part the test supplies.
        /// </summary>
        [Fact]
        public void Each_context_menu_item_reaches_the_handler_for_its_action()
        {
            var ipc = new FakeForm<Utilities.Interfaces.IIpcListener>();
            UsePlatform(ipc.Form);
            var listener = new Shell.ContextMenu.ContextMenuActionListener(BelnoZo.Branding.BrandSettings.AppWndHandle);
            var reached = new BlockingCollection<string>();
            foreach (var ev in listener.GetType().GetEvents())
                ev.AddEventHandler(listener, ev.EventHandlerType == typeof(EventHandler) ? (Delegate)(EventHandler)((s, e) => reached.Add(ev.Name))
                    : (EventHandler<string>)((s, path) => reached.Add(ev.Name + " " + path)));
            var connector = (Utilities.Windows.MSMQConnector)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Utilities.Windows.MSMQConnector));
            connector.ipcContextEvent += (s, e) => ipc.Raise("ipcContextEvent", s, e);
            var received = typeof(Utilities.Windows.MSMQConnector).GetMethod("OnContextmessageReceived", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            string folder = Path.GetTempPath();
            var menu = new ShellExtension.ContextMenu.FolderContextMenu();
            typeof(SharpShell.SharpContextMenu.SharpContextMenu).GetProperty("SelectedItemPaths").SetValue(menu, new[] { folder });
            // The name the client's listener is started with (DashboardApiTask), as MSMQConnector makes its queue path.
            string queuePath = $@".\Private$\{$"{BelnoZo.Branding.BrandSettings.AppWndHandle}.WndMsgForm".Replace(" ", "")}-{Environment.UserName}";
            var queue = new System.Messaging.MessageQueue(queuePath);
            var expected = new Dictionary<string, string> { ["CreateDirectory"] = "CreateDirectory", ["SyncNow"] = "SyncNow", ["Disconnect"] = "Disconnect",
                ["Connect"] = "Connect", ["Resolve"] = "SyncProblemHandler", ["GetLink"] = "GetLink", ["SendFolderLink"] = "SendFolderLink",
                ["SendPrideRia"] = "SendFolderLink", ["Invite"] = "Invite", ["AddIgnore"] = "AddIgnore", ["RemoveIgnore"] = "RemoveIgnore",
                ["Lock"] = "Lock", ["Unlock"] = "UnLock" };
            var actual = new Dictionary<string, string>();
            foreach (string item in expected.Keys)
            {
                typeof(ShellExtension.ContextMenu.Contextmenu).GetMethod(item + "_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(menu, new object[] { null, EventArgs.Empty });
                using (var message = queue.Receive(TimeSpan.FromSeconds(10)))
                {
                    Assert.Equal("Context", message.Label);
                    message.BodyStream.Position = 0; // Mono leaves a received body at its end
                    received.Invoke(connector, new[] { new System.Xml.Serialization.XmlSerializer(typeof(ShellExtension.Data.ContextEventMessage)).Deserialize(message.BodyStream) });
                }
                Assert.True(reached.TryTake(out string handled, 10000), item + " reached no handler");
                actual[item] = handled;
            }
            Assert.Equal(expected.ToDictionary(e => e.Key, e => e.Value == "SyncProblemHandler" ? e.Value : e.Value + " " + folder), actual);
        }
    }
}
