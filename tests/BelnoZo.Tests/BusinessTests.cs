using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using ClientAPI.DashboardLog;
using ClientAPI;
using DaldeNor;
using ErrorHandling;
using Xunit;
using Unity;

namespace BelnoZo.Tests
{
    /// <summary>
    /// A first start of the program in a home of its own: its roaming.db and local.db at the settings' paths, which the
    /// business tables and the client layer share, and the server stand-in on loopback, which the controller URL
    /// (https://{ServerHostname}/ctrller/api.php) points at. The factories and tables cache their rows and columns for
    /// the process.
    /// </summary>
    public sealed class BusinessHome : IDisposable
    {
        public const string Email = "ann@example.org", Password = "s3cret";
        public readonly BelnoZoServer.Server Server;
        public readonly string Roaming, Local, Dir;

        public BusinessHome()
        {
            ClientHome.Use();
            // Utilities' plugin factory loads its OS wrapper for Windows or macOS only: on Linux the layer gets the
            // Windows credential crypter (DPAPI, which Mono provides) as that factory would load it there.
            typeof(Utils.UtilitiesAbstractFactory<Utilities.IOSCredentialCrypter>).GetField("_objConcreteFactory",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Utilities.Windows.OSCredentialCrypter());
            Dir = Path.Combine(Path.GetTempPath(), "belnozo-business-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // The settings find the program's folders again in this home (the process keeps them once found), and the
            // databases are made there from the program's scripts (017 sql/, its resources: 017 AppConfig's file system).
            ClientHome.PointAppDataAt(Dir);
            foreach (var name in new[] { "_strConfigDir", "_strRoamingConfigDir", "_strLocalDatabasePath", "_strRoamingDatabasePath" })
                typeof(BelnoZo.Business.Settings).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            IO.Filesystem.Filesystem.Init(new IO.filesystem.windows.WindowsFilesystem());
            Roaming = BelnoZo.Business.Settings.RoamingDatabasePath;
            Local = BelnoZo.Business.Settings.LocalDatabasePath;
            Use();
            // The replicas' file system part and the permissions' paths, as the program's start (017 AppConfig) gives them.
            ReplicaManager.Initialize(new IO.filesystem.windows.WindowsFilesystem());
            AccessControl.Client.PermissionManager.Instance.Initialize(new IO.filesystem.windows.Path.WindowsRelativePathFactory());

            int port = FreePort(), httpPort = FreePort();
            Server = new BelnoZoServer.Server(port, httpPort, Dir);
            Server.Store.AddAccount(Email, Password, "Ann", "Lee", true);
            Server.Start();
            // The stand-in's certificate is its own (self-signed): trusted for loopback only.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
                s is HttpWebRequest r && r.RequestUri.IsLoopback;
            BelnoZo.Business.Settings.ForceSetServerHostname("127.0.0.1:" + port);
            // Errors the layer reports go to the stand-in's dashboard log, as the program's start wires it.
            DaldeNor.Singleton<ErrorReportManager>.Instance.Initialize(new DashboardLogsApi(new RequestFactory(new Uri($"http://127.0.0.1:{httpPort}/ctrller/api.php"))));
        }

        /// <summary>Other tests point Table and the client layer at their own files: each business test points them back.</summary>
        public void Use()
        {
            ClientHome.PointAppDataAt(Dir);
            Utilities.Table.RoamingDatabaseLocation = Roaming;
            Utilities.Table.LocalDatabaseLocation = Local;
        }

        public static void Run(string db, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string db, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        /// <summary>Logs on through the layer and stores the account the server describes, as the logon screen does.</summary>
        public Account LogOn()
        {
            var logon = ApiTaskFactory.getInstance().CreateLogonApiTask(Email, Password).send();
            Assert.True(logon.Success, logon.Message);
            var info = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(logon.Token, Password, Accounts.AuthMethod.Password, true).send();
            Assert.True(info.Success, info.Message);
            var account = AccountFactory.getInstance().getByEmail(Email);
            account.Token = logon.Token;
            return account;
        }

        public void Dispose() => Server.Dispose();
    }

    [Collection("Table databases")]
    public class BusinessTests : IClassFixture<BusinessHome>
    {
        private readonly BusinessHome home;

        public BusinessTests(BusinessHome pHome)
        {
            home = pHome;
            home.Use();
            // As the Windows program's start (017 AppConfig) does; other tests set their own.
            IO.Path.GlobalPathFactory.SetFactories(new IO.filesystem.windows.Path.WindowsRootlessPathFactory(), new IO.filesystem.windows.Path.WindowsRelativePathFactory());
        }

        [Fact]
        public void LogOn_stores_the_account_the_server_describes()
        {
            var account = home.LogOn();
            Assert.Equal("Ann Lee", account.Name);
            Assert.Equal(BusinessHome.Email, account.ServerUserName);
            Assert.True(account.Confirmed);
            Assert.False(account.Trial);
        }

        [Fact]
        public void The_client_layer_reads_the_account_the_business_layer_stored_in_the_same_files()
        {
            var account = home.LogOn();
            string id = account.ID.ToString();
            using (var roaming = new DB.Client.Context.ClientRoamingContext())
                Assert.Equal("Ann Lee", roaming.Accounts.Single(a => a.ID == id).Name);
            using (var local = new DB.Client.Context.Local.ClientLocalContext())
                Assert.Equal(account.PwdSalt, local.Accounts.Single(a => a.ID == id).PwdSalt);
        }

        /// <summary>Creates a workspace on the server, listed there, and stores it with the account's ACL as the create screen does (068 WorkspaceTask).</summary>
        private static BelnoZo.Business.Workspace CreateWorkspace(Account account, string label)
        {
            var created = new CreateVaultApiTask(account, label).send();
            Assert.True(created.Success, created.Message);
            var listed = ApiTaskFactory.getInstance().CreateGetFileserversApiTask(account).send();
            Assert.Single(listed.FileserversXmlNodes.Cast<System.Xml.XmlNode>(), n => n.SelectSingleNode("Name").InnerText == created.FileserverName);
            return BelnoZo.Presentation.WorkspaceTask.getInstance().CreateFromXml(created.ResponseXML, account);
        }

        [Fact]
        public void A_created_workspace_is_listed_and_stored_locally()
        {
            var workspace = CreateWorkspace(home.LogOn(), "Team Docs");
            Assert.Equal("Team Docs", WorkspaceFactory.getInstance().getByName(workspace.Name).Label);
        }

        [Fact]
        public void The_owner_gets_full_rights_on_the_workspace_root()
        {
            var account = home.LogOn();
            var workspace = CreateWorkspace(account, "Rights");
            var reply = ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(account, workspace).send();
            Assert.True(reply.Success, reply.Message);
            var root = Assert.Single(reply.Permissions);
            Assert.Equal("", root.RelativePath);
            Assert.Equal(account.ID, root.AccountID);
            Assert.Equal(WorkspaceAccessType.ReadWrite, root.AccessType);
            Assert.True(root.AllowInvite);
        }

        [Fact]
        public void The_account_with_the_highest_rights_on_a_workspace_is_found_by_its_permission()
        {
            var account = home.LogOn();
            var workspace = CreateWorkspace(account, "Holder");
            Assert.True(ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(account, workspace).send().Success);
            Assert.Equal(account.ID, AccountFactory.getInstance().getHighestPermissionsForWorkspace(workspace, LogonStatus.AnyLogonStatus)?.ID);
        }

        [Fact]
        public void A_guest_root_grant_from_the_server_reads_as_the_guests_read_and_not_as_an_owners_write()
        {
            var account = home.LogOn();
            account.LogonStatus = LogonStatus.LoggedOn;
            var ws = CreateWorkspace(account, "Guest");
            lock (home.Server.Store.Gate) // the server keeps the account as a read-only guest of the root
            {
                var root = home.Server.Store.ByName(ws.Name).Permissions.Single(p => p.Path == "");
                (root.Access, root.Status) = ("ReadOnly", "Guest");
            }
            Assert.True(ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(account, ws).send().Success);
            PresentationTests.WaitFor(() =>
            {
                using (var roaming = new DB.Client.UoW.ClientRoamingUnitOfWork())
                    return roaming.Permissions.Find(p => p.WorkspaceID == ws.ID.ToString() && p.Path == "").Select(p => p.AccessType + ":" + p.Status).SingleOrDefault() == "ReadOnly:Guest";
            }, "the guest's permission was stored under the server's names");
            Assert.True(AccessControl.Client.PermissionManager.Instance.TryGetPermissionUpdater(ws.Name, out var updater));
            updater.Load();
            var (acl, paths) = (updater.PathPermissionInstance, IO.Path.GlobalPathFactory.GetRelative());
            // Not the root-owner rule's write everywhere: a read-only root covers no child, which reads as no access.
            Assert.Equal((SyncLib.DB.AccountType.Guest, SyncLib.DB.AccessType.Read, SyncLib.DB.AccessType.None),
                (acl.HighestAccountType(paths.Create("")), acl.HighestAccessType(paths.Create("")), acl.HighestAccessType(paths.Create("Docs"))));
        }

        [Fact]
        public void A_poll_turns_each_server_message_into_its_pipe_message()
        {
            var account = home.LogOn();
            home.Server.Store.Post(BusinessHome.Email, Guid.NewGuid(), "NewWorkspace", new System.Xml.Linq.XElement("Workspace",
                new System.Xml.Linq.XElement("WorkspaceName", "ws-shared"), new System.Xml.Linq.XElement("Label", "Shared & Co")));
            var reply = new PollApiTask(account).send();
            Assert.True(reply.Success, reply.Message);
            var message = Assert.IsType<NewWorkspacePipeMsg>(Assert.Single(reply.Messages));
            Assert.Equal("ws-shared", message.WorkspaceName);
            Assert.Equal("Shared & Co", message.WorkspaceLabel);
            Assert.Empty(new PollApiTask(account).send().Messages);
        }

        [Fact]
        public void A_contacts_file_is_imported_without_its_blank_lines_and_rows_without_an_email()
        {
            string file = Path.Combine(home.Dir, "contacts.csv");
            File.WriteAllLines(file, new[] { "\"First Name\",\"Last Name\",\"E-mail Address\"", "\"Ann\",\"Lee\",\"ann@example.org\"", "", "\"Bob\",\"Roe\",\"\"", "\"Cy\",\"Doe\",\"cy@example.org\"" });
            var settings = BelnoZo.Business.AddressBook.AddressBook.getSettings();
            ((BelnoZo.Business.AddressBook.AddressBooks.CSV.DBSettings)settings["CSV"]).FilePath = file;
            var entries = BelnoZo.Business.AddressBook.AddressBook.getEntries(settings.Where(s => s.Key == "CSV").ToDictionary(s => s.Key, s => s.Value));
            Assert.Equal(new[] { "Ann Lee <ann@example.org>", "Cy Doe <cy@example.org>" }, entries.Select(e => e.Name + " <" + e.Email + ">"));
        }

        [Fact]
        public void A_setting_is_stored_encrypted_and_read_back_after_the_cache_is_dropped()
        {
            BelnoZo.Business.Settings.ReplicaWatcherBufferSize = 100000;
            Utilities.CachedFactory.clearCache();
            Assert.Equal(100000, BelnoZo.Business.Settings.ReplicaWatcherBufferSize);
            Assert.NotEqual("100000", BusinessHome.Scalar(home.Roaming, "SELECT Value FROM Setting WHERE Name = 'ReplicaWatcherBufferSize'"));
            // Buffers of 4096 bytes or less are not kept: the default stands instead.
            BelnoZo.Business.Settings.ReplicaWatcherBufferSize = 1000;
            Assert.Equal(512000, BelnoZo.Business.Settings.ReplicaWatcherBufferSize);
        }

        [Fact]
        public void A_workspace_gets_a_sync_timer_at_its_replicas_interval()
        {
            var workspace = CreateWorkspace(home.LogOn(), "Timed");
            var replica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
            replica.AutoSyncInterval = 15;
            LocalReplicaFactory.getInstance().Update(replica);

            var timer = SyncTimerManager.CreateSyncTimer(workspace);
            Assert.Equal(15 * 60 * 1000, timer.Interval);
            Assert.True(timer.Enabled);
            Assert.Same(timer, SyncTimerManager.CreateSyncTimer(workspace));
            Assert.Same(workspace, SyncTimerManager.GetWorkspaceByTimer(timer));

            SyncTimerManager.StopTimer(workspace);
            Assert.Null(SyncTimerManager.GetTimerByWorkspace(workspace));
        }

        [Fact]
        public void A_file_in_a_sibling_folder_starting_with_a_replicas_folder_name_is_not_in_that_workspace()
        {
            var workspace = CreateWorkspace(home.LogOn(), "Sibling");
            string folder = Path.Combine(home.Dir, "sib-" + workspace.Name), sibling = folder + "2";
            Directory.CreateDirectory(folder);
            var replica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
            (replica.Type, replica.CurrentPath) = (Client.Workspace.Enums.VirtualDriveImportOptions.Directory, folder);
            replica.continueOpen(); // the drive opened in its folder, as the workspace's open records it

            Assert.Equal(workspace.Name, WorkspaceFactory.getInstance().getByFilePath(Path.Combine(folder, "a.txt"))?.Name);
            Assert.Null(WorkspaceFactory.getInstance().getByFilePath(Path.Combine(sibling, "a.txt")));
            Assert.Null(WorkspaceFactory.getInstance().getByPath(Path.Combine(sibling, "a.txt"))); // the replica looked up by path
        }

        [Fact]
        public void An_old_archive_database_is_upgraded_to_the_client_version()
        {
            string archive = Path.Combine(home.Dir, "old-archive.db");
            // A 9.8 archive: events unique per path and sync kind only.
            BusinessHome.Run(archive, "CREATE TABLE Settings (ID TEXT, Name TEXT, Value TEXT); INSERT INTO Settings VALUES ('1', 'Version', '9.8.0.0');" +
                "CREATE TABLE Event (ID CHAR(36), SyncType TEXT, SyncStatus TEXT, SyncDirection TEXT, EventType TEXT, NodeType TEXT, Path TEXT, Parent TEXT);" +
                "CREATE UNIQUE INDEX unique_path_synctype ON Event(Path, SyncType);" +
                "INSERT INTO Event VALUES ('a', 'Delta', 'Open', 'Up', 'New', 'File', 'x.txt', '');");

            BelnoZo.Upgrade.UpgradeWorkspace.Upgrade(null, archive);

            // A second event kind for the same path is now allowed, and the queues of 9.10 exist.
            BusinessHome.Run(archive, "INSERT INTO Event VALUES ('b', 'Delta', 'Open', 'Up', 'Delete', 'File', 'x.txt', '')");
            Assert.Equal(4L, BusinessHome.Scalar(archive, "SELECT count(*) FROM sqlite_master WHERE name IN ('EventsToHandle', 'IgnoreEvents', 'PathsToIndex', 'FileSystemEventsToHandle')"));
            Assert.Equal(BelnoZo.Business.Settings.ClientVersion.ToString(), BusinessHome.Scalar(archive, "SELECT Value FROM Settings WHERE Name = 'Version'"));
        }

        [Fact]
        public void An_archive_from_before_5_6_keeps_its_events_through_the_upgrade()
        {
            var workspace = CreateWorkspace(home.LogOn(), "Archived");
            string archive = Path.Combine(home.Dir, "old-archive-5.db");
            // A 5.5 archive: events without a parent, nodes without keys.
            BusinessHome.Run(archive, "CREATE TABLE Settings (ID TEXT, Name TEXT, Value TEXT); INSERT INTO Settings VALUES ('1', 'Version', '5.5.0.0');" +
                "CREATE TABLE nodes (id TEXT, path TEXT, Parent TEXT);" +
                "CREATE TABLE Event (ID CHAR(36), SyncType TEXT, SyncStatus TEXT, SyncDirection TEXT, HighPriority TEXT, EventType TEXT, NodeType TEXT, Path TEXT);" +
                "INSERT INTO Event VALUES ('a', 'Delta', 'Open', 'Up', 'False', 'Conflict', 'File', 'x.txt');");

            BelnoZo.Upgrade.UpgradeWorkspace.Upgrade(workspace, archive);

            Assert.Equal("DataUpdated", BusinessHome.Scalar(archive, "SELECT EventType FROM Event WHERE ID = 'a'"));
            Assert.Equal(BelnoZo.Business.Settings.ClientVersion.ToString(), BusinessHome.Scalar(archive, "SELECT Value FROM Settings WHERE Name = 'Version'"));
        }

        [Fact]
        public void The_settings_upgrade_succeeds_when_only_the_local_database_is_behind()
        {
            // The roaming database already has step 16.0.4.0 (which changes it alone); the local one does not.
            Assert.True(new BelnoZo.Upgrade.Upgrade().upgrade(new Version("16.0.4.0"), new Version("16.0.2.0")));
        }

        [Fact]
        public void The_workspace_table_rebuild_of_16_0_4_keeps_the_workspaces_when_two_share_a_name()
        {
            var workspace = CreateWorkspace(home.LogOn(), "Twice");
            string roaming = Path.Combine(home.Dir, "roaming-16.0.2.db");
            File.Copy(home.Roaming, roaming);
            // An older client stored the workspace a second time under the same name.
            BusinessHome.Run(roaming, "INSERT INTO Workspace (ID, Name, Label, AutoConnect, AllowManualRevisions, Email2FolderOnlyAllowTeamMembers) " +
                "SELECT 'copy', Name, Label, AutoConnect, AllowManualRevisions, Email2FolderOnlyAllowTeamMembers FROM Workspace WHERE Name = '" + workspace.Name + "'");
            long before = (long)BusinessHome.Scalar(roaming, "SELECT count(*) FROM Workspace");
            Utilities.Table.RoamingDatabaseLocation = roaming;
            try
            {
                new BelnoZo.Upgrade.Upgrade().upgrade(new Version("16.0.2.0"), new Version("16.0.4.0"));
            }
            finally
            {
                home.Use();
            }

            Assert.Equal(before - 1, BusinessHome.Scalar(roaming, "SELECT count(*) FROM Workspace"));
            Assert.Equal(workspace.ID.ToString(), BusinessHome.Scalar(roaming, "SELECT ID FROM Workspace WHERE Name = '" + workspace.Name + "'"));
        }
        /// <summary>Opens the workspace in a folder as 068 WorkspaceTask does: replica (ReplicaManager), vault, the offline-changes check, persistent connection.</summary>
        private static void Open(BelnoZo.Business.Workspace ws, string folder)
        {
            Directory.CreateDirectory(folder);
            var replica = LocalReplicaFactory.getInstance().getByWorkspace(ws);
            (replica.Type, replica.CurrentPath) = (Client.Workspace.Enums.VirtualDriveImportOptions.ActiveDirectory, folder); // a synced folder (068 setupDirectory)
            LocalReplicaFactory.getInstance().Update(replica);
            var ignores = new Client.Ignores.ClientIgnores(ws.Name, new Client.Ignores.SystemIgnores());
            var names = new[] { Logging.Targets.LogTargets.SyncLog(ws.Name), Logging.Targets.LogTargets.IndexLog(ws.Name), Logging.Targets.LogTargets.ProblemLog(ws.Name), Logging.Targets.LogTargets.FilesystemLog(ws.Name) };
            foreach (var log in names) // the workspace's text logs, as 068 WorkspaceTask makes them
                Logging.LogManager.NamedFactory.CreateDedicatedNamedTextLog(log, Path.Combine(BelnoZo.Business.Settings.LogDir, ws.Name), log).Activate();
            var logs = Logging.LogManager.GetNamedLoggers(names.Concat(new[] { Logging.Targets.LogTargets.ApplicationLog }).ToArray());
            ReplicaManager.Add(ws, replica, new BelnoZo.Presentation.Factory.DashboardFilesystemWatcherFactory(), null, ignores, logs); // the workspace key (from the account's ACL) is not read by Add
            Assert.NotNull(ReplicaManager.Get(ws.Name));
            VaultManager.Add(new Client.Vault.Dashboard.DashboardVault(new Vault.VaultDescriptor { Label = ws.Label, Name = ws.Name, Logs = logs }, ReplicaManager.Get(ws.Name),
                new BelnoZo.Business.Accounts.DashboardAccounts(ws.Name), folder, BelnoZo.Business.Settings.LocationID.ToString(), BelnoZo.Business.Settings.ClientVersion.ToString(), ws.StorageApiUrl, ignores, ReplicaManager.GetIndexer(ws.Name)));
            var vault = VaultManager.GetVault(ws.Name); // an interrupted index is reset, else the folder's offline changes are checked
            if (vault.Indexer.GetIndexStatus() == SyncLib.DB.Indexing.IndexStatus.InProgress)
                vault.Indexer.SetIndexStatus(SyncLib.DB.Indexing.IndexStatus.Ready);
            else
                vault.CheckOfflineChanges();
            ((DaldeNor.ILoadable)ReplicaManager.Get(ws.Name)).Load();
            ws.Status = Client.Vault.DriveState.enUp;
            PersistentConnectionManager.getInstance().AddConnection(ws);
            var until = DateTime.Now.AddSeconds(20);
            while (!PersistentConnectionManager.getInstance().IsConnectionReadyForWorkspace(ws) && DateTime.Now < until)
                System.Threading.Thread.Sleep(50);
        }

        /// <summary>Writes files into the workspace folder (no text: deletes it) and waits for the watcher's changes to be indexed: the replica then asks for a sync.</summary>
        private static void Write(BelnoZo.Business.Workspace ws, string folder, params (string path, string text)[] files)
        {
            var asked = new System.Threading.ManualResetEventSlim();
            SyncRequired handler = (w, r) => { if (w?.Name == ws.Name) asked.Set(); };
            ReplicaManager.syncRequired += handler;
            foreach (var (path, text) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
                if (text == null) File.Delete(Path.Combine(folder, path)); else File.WriteAllText(Path.Combine(folder, path), text);
            }
            Assert.True(asked.Wait(30000), "no sync was asked for");
            ReplicaManager.syncRequired -= handler;
        }

        /// <summary>
        /// One sync job of the workspace, built as SyncScheduler.createJob builds it (the scheduler's own SyncJobFactory
        /// knows Windows and macOS sync settings only), run to its end: its result and the paths it synced.
        /// </summary>
        internal static (global::Sync.SyncResult, string) SyncNow(BelnoZo.Business.Workspace ws)
        {
            var replica = ReplicaManager.Get(ws.Name);
            var remote = new SyncLib.Client.Replica.ClientRemoteReplica(PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(ws), replica, ws.Name, replica.IgnoreFilter);
            var job = new BelnoZo.Business.Syncing.NewSyncEngine.NewSyncJob(replica, VaultManager.GetVault(ws.Name).Indexer, remote, ws,
                Logging.LogManager.GetNamedLoggers(Logging.Targets.LogTargets.SyncLog(ws.Name), Logging.Targets.LogTargets.ApplicationLog),
                new BelnoZo.Presentation.Helper.SyncAuthentication(VaultManager.GetVault(ws.Name).OfflineEvents));
            var done = new System.Threading.Tasks.TaskCompletionSource<(global::Sync.SyncResult, string)>();
            BelnoZo.Business.Syncing.NewSyncEngine.NewSyncJob.CompletedEventHandler completed = (sender, e) =>
            {
                if (sender == job)
                    done.TrySetResult((e.Result, string.Join(", ", e.SuccessfullEvents.Select(ev => ev.Path).OrderBy(p => p))));
            };
            BelnoZo.Business.Syncing.NewSyncEngine.NewSyncJob.completed += completed;
            try
            {
                job.Start();
                Assert.True(done.Task.Wait(60000), "the sync job did not complete");
                PresentationTests.WaitFor(() => !job.Busy, "the sync job finished"); // as the scheduler waits before the next job
                return done.Task.Result;
            }
            finally
            {
                BelnoZo.Business.Syncing.NewSyncEngine.NewSyncJob.completed -= completed;
            }
        }

        [Fact]
        public void A_sync_job_uploads_a_new_file_from_one_client_folder_and_another_folder_downloads_it()
        {
            // As the program's start (017 AppConfig, 068 GUIManager/AppController) sets up the sync engine.
            Logging.LogManager.Initialize(new Logging.NLog.NLogLogManagerInitializer()); // named logs (068 LoggingTask)
            DaldeNor.Singleton<global::Sync.SyncManager>.Instance.Initialize(new SyncLib.Client.Syncing.ClientSyncList());
            new Messaging.MessageProvider().Load(new System.Collections.Generic.List<System.Reflection.AssemblyName> { typeof(global::Sync.Messaging.Messages.Action.Request.FileDataRequest).Assembly.GetName() });
            global::Sync.Utilities.SynclibContainer.Get().RegisterType<global::Sync.Node.ILocalFileNode, SyncLib.Client.Node.ClientLocalFileNode>("node_info",
                new Unity.Injection.InjectionConstructor(typeof(IO.IRootNode), typeof(System.IO.Abstractions.IFileInfo)));
            IO.filesystem.Watcher.FilesystemWatcherFactory.Set<IO.filesystem.windows.Watcher.WindowsFilesystemWatcher>();
            IO.Path.GlobalPathFactory.SetFactories(new IO.filesystem.unix.mac.Path.MacRootlessPathFactory(), new IO.filesystem.unix.mac.Path.MacRelativePathFactory()); // as the macOS start (056 MainClass)
            AccessControl.Client.PermissionManager.Instance.Initialize(IO.Path.GlobalPathFactory.GetRelative());
            SyncLib.Client.DB.DBInfoFactory.Init(BelnoZo.Business.Settings.ArchivesDir);
            Connection.ConnectionFactory.SetConnection<Connection.WebSocketSharp.ConnectionProvider>();
            PersistentConnectionManager.getInstance().initialize();
            TestToolkit.Install(); // the GUI toolkit NewSyncTask's notifications go to
            BelnoZo.Presentation.Tasks.NewSyncTask.Init(); // what a finished sync sets on the workspace (068 AppController)
            typeof(BelnoZo.Presentation.AppController).GetMethod("InitializeRsync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // its start's rsync settings

            var account = home.LogOn();
            account.LogonStatus = LogonStatus.LoggedOn;
            var ws = CreateWorkspace(account, "Shared");
            lock (home.Server.Store.Gate) // a read-only grant on a folder, as the server keeps it
                home.Server.Store.ByName(ws.Name).Permissions.Add(new BelnoZoServer.Permission { Email = BusinessHome.Email, Path = "Old", Access = "ReadOnly", Status = "Guest" });
            // The permissions as log on fetches them (068 AccountTask): the client layer stores them under the names the
            // business layer reads, and the opened replica loads them as grants.
            Assert.True(ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(account, ws).send().Success);
            PresentationTests.WaitFor(() =>
            {
                using (var roaming = new DB.Client.UoW.ClientRoamingUnitOfWork())
                    return string.Join(" ", roaming.Permissions.Find(p => p.WorkspaceID == ws.ID.ToString()).Select(p => p.Path + ":" + p.AccessType).OrderBy(p => p)) == ":ReadWrite Old:ReadOnly";
            }, "the permissions were stored");
            var a = Path.Combine(home.Dir, "a-" + ws.Name);
            Open(ws, a);
            var granted = ReplicaManager.Get(ws.Name).Permissions;
            Assert.Equal(SyncLib.DB.AccessType.Write, granted.HighestAccessType(IO.Path.GlobalPathFactory.GetRelative().Create("Docs")));
            Assert.Equal(SyncLib.DB.AccessType.Write, granted.HighestAccessType(IO.Path.GlobalPathFactory.GetRelative().Create("Old/x.txt"))); // the root's owner writes everywhere
            Write(ws, a, ("A.txt", "hello"), ("Docs/B.txt", "bb"));

            // A new folder has no index: the local replica refuses its first sync, whose job indexes it (065 NewSyncJob); the
            // next sync (the program's timer) is a full one (the folder against the server's tree): the new files upload,
            // and the full sync counts as done once 068 NewSyncTask has read its result.
            Assert.Equal((global::Sync.SyncResult.NoConnection, ""), SyncNow(ws));
            Assert.Equal((global::Sync.SyncResult.OK, "A.txt, Docs, Docs/B.txt"), SyncNow(ws));
            PresentationTests.WaitFor(() => ws.FullSyncStatus == FullSyncState.NotRequired, "the full sync was marked done");
            Write(ws, a, ("A.txt", "hello again")); // an edit of a synced file
            Assert.Equal((global::Sync.SyncResult.OK, "A.txt"), SyncNow(ws));
            // A later file refused by the server (quota): its upload fails and its event stays for the next sync.
            Write(ws, a, ("C.txt", "cc"));
            var quota = home.Server.Store.QuotaMB;
            home.Server.Store.QuotaMB = 0;
            try
            {
                Assert.Equal((global::Sync.SyncResult.Error, ""), SyncNow(ws));
            }
            finally
            {
                home.Server.Store.QuotaMB = quota;
            }
            Assert.Equal((global::Sync.SyncResult.OK, "C.txt"), SyncNow(ws));

            // Reindex from the workspace's properties: the index is reset; a file the watcher indexes meanwhile leaves it
            // to be rebuilt by the next sync, refused; the sync after it uploads that file and a later delete.
            var properties = new FakeForm<BelnoZo.Presentation.Interfaces.IWorkspaceProperties>();
            new BelnoZo.Presentation.WorkspacePropertiesController(BelnoZo.Presentation.GUIManager.createInvoker<BelnoZo.Presentation.Interfaces.IWorkspaceProperties>(properties.Form), new BelnoZo.Presentation.FormInfo.WorkspacePropertiesFormInfo(ws));
            properties.Raise("reindexClicked");
            PresentationTests.WaitFor(() => !ReplicaManager.Get(ws.Name).IsIndexed(), "the index was reset");
            Write(ws, a, ("D.txt", "dd"));
            Assert.Equal((global::Sync.SyncResult.NoConnection, ""), SyncNow(ws));
            Write(ws, a, ("C.txt", null));
            Assert.Equal((global::Sync.SyncResult.OK, "C.txt, D.txt"), SyncNow(ws));
            // An ignore for an item already on the server: it is left out of the server's tree.
            VaultManager.GetVault(ws.Name).Ignores.AddUserIgnore("Docs/B.txt", Ignores.UserIgnoreType.QuickIgnore, Ignores.UnisonIgnoreType.Path);

            // Another client folder: the workspace removed from this computer (its archive dropped) and opened in a new
            // folder; the new archive is indexed by its first sync, and the next, a full one, downloads the server's tree
            // but for the ignored item.
            ReplicaManager.DestroyLocalArchiveDbs(ws);
            var b = Path.Combine(home.Dir, "b-" + ws.Name);
            Open(ws, b);
            Assert.Equal((global::Sync.SyncResult.NoConnection, ""), SyncNow(ws));
            Assert.Equal((global::Sync.SyncResult.OK, "A.txt, D.txt, Docs"), SyncNow(ws));
            Assert.Equal(("hello again", "dd"), (File.ReadAllText(Path.Combine(b, "A.txt")), File.ReadAllText(Path.Combine(b, "D.txt"))));
            ReplicaManager.DestroyLocalArchiveDbs(ws); // removed again: its vault and ignore leave the process (066 Shell reads every vault's ignores)
        }
    }
}
