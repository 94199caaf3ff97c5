using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoZo.Business;
using BelnoZo.Presentation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Notifications;
using BelnoZo.Presentation.Tasks;
using Unity;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>The app's tray icon, the sync notifications and what a sync's end tells the workspace and the
    /// dashboard (refusal, quota), through 068 and the business layer.</summary>
    [Collection("Table databases")]
    public class PresentationAppTests : IClassFixture<BusinessHome>, IDisposable
    {
        private readonly BusinessHome home;
        private readonly List<BelnoZo.Business.Workspace> opened = new List<BelnoZo.Business.Workspace>();

        public PresentationAppTests(BusinessHome pHome)
        {
            home = pHome;
            home.Use();
            TestToolkit.Install();
        }

        /// <summary>Closes the test's workspaces as the dashboard does (their replica, indexer, timers and connection stop).</summary>
        public void Dispose() => opened.ForEach(ws => { try { WorkspaceTask.getInstance().Close(ws); } catch (Exception) { } });

        /// <summary>A new workspace of the logged-on account imported as a synced folder, as the dashboard's import does.</summary>
        private BelnoZo.Business.Workspace ImportedWorkspace()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            opened.Add(workspace);
            Assert.True(workspace.Initialized, "the workspace was opened");
            return workspace;
        }

        [Fact]
        public void The_tray_icon_lists_a_workspace_quick_ignore_and_a_click_turns_it_off()
        {
            var workspace = ImportedWorkspace();
            var ignores = VaultManager.GetVault(workspace.Name).Ignores;
            var ignore = ignores.AddUserIgnore("*.bak", Ignores.UserIgnoreType.QuickIgnore, Ignores.UnisonIgnoreType.Name);
            var icon = new FakeForm<IStatusIcon>();
            GUIManager.createController(GUIManager.createInvoker<IStatusIcon>(icon.Form));

            icon.Raise("load");
            PresentationTests.WaitFor(() => icon.Called("AddQuickIgnores", a => ((Dictionary<string, Dictionary<string, bool>>)a[0]).TryGetValue(workspace.Label, out var shown) && shown["*.bak"]),
                "the menu lists the workspace's ignore, active");
            icon.Raise("ignoresClicked", workspace.Name, "*.bak", true);

            PresentationTests.WaitFor(() => { using (var uow = new DB.Client.UoW.ClientRoamingUnitOfWork()) return uow.UserIgnores.Get(ignore.ID.ToString()).Active == "False"; },
                "the ignore is stored turned off");
        }

        [Fact]
        public void A_workspace_opened_after_the_tray_icon_loaded_joins_its_menu()
        {
            WorkspaceFactory.getInstance().getInitialized().ForEach(ws => WorkspaceTask.getInstance().Close(ws)); // none open at the icon's load
            var icon = new FakeForm<IStatusIcon>();
            GUIManager.createController(GUIManager.createInvoker<IStatusIcon>(icon.Form));
            icon.Raise("load");

            var workspace = ImportedWorkspace();

            PresentationTests.WaitFor(() => icon.Called("AddQuickIgnores", a => ((Dictionary<string, Dictionary<string, bool>>)a[0]).ContainsKey(workspace.Label)),
                "the menu lists the workspace opened later");
        }

        /// <summary>The toolkit's part once it has shown a notification: it says so, and GUIManager hands over the next one it queued.</summary>
        private static int Shown<T>()
        {
            List<INotification> shown;
            lock (TestToolkit.Notified) shown = TestToolkit.Notified.OfType<INotification>().ToList();
            shown.ForEach(n => n.NotifyFinished());
            return shown.OfType<T>().Count();
        }

        /// <summary>An imported workspace, connected and loaded, with syncing set up as the program's start does it.</summary>
        private BelnoZo.Business.Workspace SyncingWorkspace()
        {
            // As the program's start sets up syncing (017 AppConfig, 068 GUIManager.Initialize, ConnectionTask.init, continueStartUp).
            DaldeNor.Singleton<global::Sync.SyncManager>.Instance.Initialize(new SyncLib.Client.Syncing.ClientSyncList());
            SyncLib.Client.DB.DBInfoFactory.Init(BelnoZo.Business.Settings.ArchivesDir); // the archives' folder (068 AppController)
            global::Sync.Utilities.SynclibContainer.Get().RegisterType<global::Sync.Node.ILocalFileNode, SyncLib.Client.Node.ClientLocalFileNode>("node_info", // as BusinessTests' sync
                new Unity.Injection.InjectionConstructor(typeof(IO.IRootNode), typeof(System.IO.Abstractions.IFileInfo)));
            Connection.ConnectionFactory.SetConnection<Connection.WebSocketSharp.ConnectionProvider>();
            PersistentConnectionManager.getInstance().initialize();
            NewSyncTask.Init();
            PersistentConnectionManager.getInstance().AuthenticateAccount(home.LogOn()); // as the program's logon (068 AccountTask) does on the connections already open
            var workspace = ImportedWorkspace();
            PresentationTests.WaitFor(() => PersistentConnectionManager.getInstance().IsConnectionReadyForWorkspace(workspace), "the workspace is connected to its storage server");
            PresentationTests.WaitFor(() => ((DaldeNor.ILoadable)ReplicaManager.Get(workspace.Name)).IsLoaded, "the open loaded the replica's events and permissions (068 WorkspaceTask)");
            return workspace;
        }

        [Fact]
        public void A_sync_that_ends_with_a_sync_problem_left_asks_the_user_to_act()
        {
            var workspace = SyncingWorkspace();
            var problems = VaultManager.GetVault(workspace.Name).SyncProblems;
            problems.AddSyncProblem(ReplicaManager.Get(workspace.Name).PathFactory.CreateFromRelativePath("a?.txt"), IO.NodeType.File, Problems.Sync.SyncError.InvalidCharacters, Problems.Sync.PathOrigin.Local);
            int before = Shown<UserActionRequiredNotification>();
            var icon = new FakeForm<IStatusIcon>();
            GUIManager.createController(GUIManager.createInvoker<IStatusIcon>(icon.Form));
            icon.Raise("load");

            BusinessTests.SyncNow(workspace); // Connecting (Syncer's way) stops here at RegisterDriveAsCloudStorage: the test host has no entry assembly

            PresentationTests.WaitFor(() => Shown<UserActionRequiredNotification>() > before, "the toolkit was asked to tell the user to act");
            Assert.Equal(global::Sync.SyncState.USER_ACTION_REQUIRED, workspace.SyncStatus);
            PresentationTests.WaitFor(() => icon.Called("updateIcon", a => (GUIStatusIconState)a[0] == GUIStatusIconState.Problem), "the tray icon shows the problem");
        }

        [Fact]
        public void A_sync_the_server_refuses_ends_in_its_refusal()
        {
            var workspace = SyncingWorkspace();
            BusinessTests.SyncNow(workspace); // the local replica refuses it until the imported folder is indexed: its job indexes it
            var access = home.Server.Store.ByName(workspace.Name).Permissions.Single(p => p.Email == BusinessHome.Email);
            access.Access = "None"; // the server refuses this account's syncs, giving its reason
            try
            {
                // The result 068 NewSyncTask reads, with the server's reason, as a refusal (an expired licence or another).
                Assert.Equal(global::Sync.SyncResult.LICENCE_EXPIRED, BusinessTests.SyncNow(workspace).Item1);
            }
            finally
            {
                access.Access = "ReadWrite";
            }
        }

        [Fact]
        public void A_quota_refusal_marks_the_workspace_on_the_dashboard()
        {
            var workspace = SyncingWorkspace();
            var dashboard = new FakeForm<IDashboard>();
            GUIManager.createController(GUIManager.createInvoker<IDashboard>(dashboard.Form));
            dashboard.Raise("load");
            PresentationTests.WaitFor(() => dashboard.Called("AddWorkspace", a => (string)a[2] == workspace.Name), "the dashboard lists the workspace");
            BusinessTests.SyncNow(workspace); // refused until the (empty) folder is indexed: its job indexes it
            File.WriteAllText(Path.Combine(LocalReplicaFactory.getInstance().getByWorkspace(workspace).CurrentPath, "big.txt"), "more than the quota");
            PresentationTests.WaitFor(() => ReplicaManager.Get(workspace.Name).GetNewEvents().Any(), "the watcher stored the new file's event");

            var quota = home.Server.Store.QuotaMB;
            home.Server.Store.QuotaMB = 0;
            try
            {
                BusinessTests.SyncNow(workspace);
            }
            finally
            {
                home.Server.Store.QuotaMB = quota;
            }

            PresentationTests.WaitFor(() => dashboard.Called("SetWorkspaceHasQuotaExceeded", a => (string)a[0] == workspace.Name && (bool)a[1]), "the dashboard marks the workspace's quota");
        }
    }
}
