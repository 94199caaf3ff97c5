/*
 * Drives the screens the dashboard opens for a workspace (removal, the dashboard itself, ignores,
 * guest invitations) and the client's answer to the dashboard's IPC request, through FakeForm
 * proxies. Each test imports a new workspace with PresentationTests.ImportedWorkspace, builds a
 * controller on GUIManager.createInvoker over the fake's Form, raises the events a user would,
 * then uses WaitFor until the expected call shows in the fake's record. Results are checked both
 * in the client's factories and in the shared BusinessHome server store. Process-wide settings a
 * test changes, such as AllowInviteGuests or the IPC task, are put back in a finally block so
 * later tests start from the usual state.
 */
using System;
using System.IO;
using System.Linq;
using BelnoZo.Business;
using BelnoZo.Presentation;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Xunit;
using static BelnoZo.Tests.PresentationTests;

namespace BelnoZo.Tests
{
    /// <summary>The screens the Dashboard opens for a workspace.</summary>
    [Collection("Table databases")]
    public class PresentationDashboardTests : IClassFixture<BusinessHome>
    {
        private readonly BusinessHome home;

        public PresentationDashboardTests(BusinessHome pHome)
        {
            home = pHome;
            // xUnit makes a new instance for each test, so this runs before every test: it points
            // the application data at the fixture's home and places TestToolkit in GUIManager's
            // plugin factory before any controller is built.
            home.Use();
            TestToolkit.Install();
        }

        [Fact]
        public void Remove_a_workspace_from_the_RemoveWorkspace_screen()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            Guid synchronizer = workspace.SynchronizerID;
            // The key the server store's Confirmed map uses for an archive: the workspace's name
            // with this client's location ID.
            var archive = (workspace.Name, BelnoZo.Business.Settings.LocationID);
            // Written under the store's Gate lock, the same lock the final wait takes to read it.
            lock (home.Server.Store.Gate) home.Server.Store.Confirmed[archive] = 0; // the server's archive of this location, as a sync leaves it
            var screen = new FakeForm<IRemoveWorkspace>();
            new RemoveWorkspaceController(GUIManager.createInvoker<IRemoveWorkspace>(screen.Form), new RemoveWorkspaceFormInfo(workspace));

            screen.Raise("load");
            // The click is raised only once the label is shown, so it reaches a screen whose load
            // has been handled.
            WaitFor(() => screen.Called("SetWorkspaceLabel", a => (string)a[0] == workspace.Label), "the screen shows the workspace");
            screen.Raise("removeWorkspaceClicked");

            // After Close, every layer is checked in turn: the drive is unmounted, the replica has
            // no data location, the synchronizer and the vault are gone.
            WaitFor(() => screen.Called("Close"), "the screen closed after the removal");
            Assert.Equal(Client.Vault.DriveState.Unmounted, workspace.Status);
            Assert.True(string.IsNullOrEmpty(LocalReplicaFactory.getInstance().getByWorkspace(workspace).DataLocation));
            Assert.Null(SynchronizerFactory.getInstance().GetObject(synchronizer));
            Assert.DoesNotContain(VaultManager.GetAll(), v => v.WorkspaceName == workspace.Name);
            // The server's archive is waited for rather than asserted, as its removal may land
            // after the screen closed.
            WaitFor(() => { lock (home.Server.Store.Gate) return !home.Server.Store.Confirmed.ContainsKey(archive); }, "the server dropped the location's archive");
        }

        [Fact]
        public void A_closed_Dashboard_is_not_told_of_later_sync_problems()
        {
            var screen = new FakeForm<IDashboard>();
            new DashboardController(GUIManager.createInvoker<IDashboard>(screen.Form), new DashboardFormInfo());
            screen.Raise("load");
            var workspace = PresentationTests.ImportedWorkspace(home, out _); // imported while the dashboard is open
            var vault = VaultManager.GetVault(workspace.Name);
            // An empty action run on the main thread switcher and then on the test GUI thread, so
            // work already handed to those threads is done before the test reads the recorded
            // calls.
            Action settle = () =>
            {
                new Threading.TypeSafeVoidThreadSwitcher<int>(Threading.ThreadSwitcherFactory.MainSwitcher).run(_ => { }, 0);
                new Threading.TypeSafeVoidThreadSwitcher<int>(TestToolkit.Gui).run(_ => { }, 0);
            };
            // Counts only calls that mark this workspace as having problems (second argument
            // true).
            Func<int> told = () => screen.Calls.Count(c => c.Name == "SetWorkspaceHasSyncProblems" && (string)c.Args[0] == workspace.Name && (bool)c.Args[1]);
            WaitFor(() => screen.Called("AddWorkspace", a => (string)a[2] == workspace.Name), "the dashboard lists the workspace");
            // Settled before the first problem so the dashboard's handling of the import is
            // finished.
            settle();

            vault.SyncProblems.AddSyncProblem(vault.LocalReplica.PathFactory.CreateFromRelativePath("a?.txt"), IO.NodeType.File, Problems.Sync.SyncError.InvalidCharacters, Problems.Sync.PathOrigin.Local);
            WaitFor(() => told() == 1, "the open dashboard was told of the problem");
            // The closed handler takes the form as its argument, as the toolkit passes the window.
            screen.Raise("closed", screen.Form); // the user closed the window
            settle();
            vault.SyncProblems.AddSyncProblem(vault.LocalReplica.PathFactory.CreateFromRelativePath("b?.txt"), IO.NodeType.File, Problems.Sync.SyncError.InvalidCharacters, Problems.Sync.PathOrigin.Local);
            // Settled after the second problem so any notice the closed dashboard would still get
            // is recorded before the count.
            settle();

            // Still one: the second problem reached no closed dashboard.
            Assert.Equal(1, told());
            WorkspaceTask.getInstance().Close(workspace);
        }

        [Fact]
        public void Add_an_ignore_from_the_Ignores_screen()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            var screen = new FakeForm<IIgnores>();
            new IgnoresController(GUIManager.createInvoker<IIgnores>(screen.Form), new IgnoresFormInfo(workspace));

            screen.Raise("load");
            // Adds the pattern on the screen, then OK stores it; the assert reads it back from the
            // vault's user ignores.
            screen.Raise("addQuickIgnoreClicked", "*.tmp");
            screen.Raise("okClicked");

            WaitFor(() => screen.Called("Close"), "the screen closed after OK");
            Assert.Contains("*.tmp", VaultManager.GetVault(workspace.Name).Ignores.GetUserIgnores().Select(i => i.Pattern));
        }

        [Fact]
        public void A_workspace_the_account_may_only_read_is_listed_read_only_to_the_dashboard()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            // Single() holds as the new workspace has one permission, the account's own; setting
            // it ReadOnly makes the account a reader.
            lock (home.Server.Store.Gate) home.Server.Store.ByName(workspace.Name).Permissions.Single().Access = "ReadOnly"; // as a reader of it
            // The client learns the changed access only by fetching permissions, so they are
            // fetched again before the dashboard asks.
            var sent = BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(home.LogOn(), workspace).send(); // as the logon fetches them
            Assert.True(sent.Success, sent.Message);
            // window receives the dashboard's messages and dashboard records the client's replies;
            // UsePlatform puts each into its Utilities facade before the IPC task starts.
            var window = new FakeForm<Utilities.Interfaces.IIpcListener>();
            var dashboard = new FakeForm<Utilities.Interfaces.IIpcClient>();
            UsePlatform(window.Form);
            UsePlatform(dashboard.Form);
            DashboardApiTask.initialize();
            try
            {
                // The task's message window is open once it is activated, and only then is the
                // request raised on it.
                WaitFor(() => window.Called("activate"), "the client's message window is open");
                var request = new Dornevio.DashboardApi.GetActiveFileserversDashboardApiRequest();
                // The request goes in as the dashboard process would send it: the dashboard API's
                // message code with the request's XML.
                window.Raise("ipcData", new Utilities.Interfaces.IpcData(BelnoZo.Business.DashboardApi.DashboardApi.MessageCode, request.toXml()));

                WaitFor(() => dashboard.Called("sendTo"), "the client answered the dashboard");
                // The reply is the third argument of the first sendTo call; it is parsed with the
                // request's ID into the list of fileservers.
                var answer = new Dornevio.DashboardApi.GetActiveFileserversDashboardApiResponse(request.RequestId, ((Utilities.Interfaces.IpcData)dashboard.Calls.First(c => c.Name == "sendTo").Args[2]).Data);
                Assert.True(answer.Fileservers.Single(f => f.Name == workspace.Name).ReadOnly);
            }
            finally { DashboardApiTask.shutDown(); }
        }

        [Fact]
        public void Invite_a_guest_from_the_InviteNewGuest_screen()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            var sent = BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(home.LogOn(), workspace).send(); // as the logon fetches them
            Assert.True(sent.Success, sent.Message);
            // The screen's getters are answered by name: recipients with a trailing separator and
            // space, a message and the read-only box ticked; any other call gets null.
            var screen = new FakeForm<IInviteNewGuest> { Answer = (name, args) => name == "GetTo" ? "bob@example.org; " : name == "GetMessage" ? "Welcome" : name == "getReadOnly" ? (object)true : null };
            new InviteNewGuestController(GUIManager.createInvoker<IInviteNewGuest>(screen.Form), new InviteNewGuestFormInfo(workspace));

            screen.Raise("load");
            WaitFor(() => screen.Called("SetDefaultMessage"), "the screen offers the invitation");
            screen.Raise("okClicked");

            WaitFor(() => screen.Called("Close"), "the screen closed after the invitation");
            var guest = Assert.Single(home.Server.Store.ByName(workspace.Name).Permissions, p => p.Email == "bob@example.org");
            // The invited guest is stored on the server with read-only access and the Guest
            // status.
            Assert.Equal(("ReadOnly", "Guest"), (guest.Access, guest.Status));
        }

        [Fact]
        public void Invite_a_guest_typed_with_a_doubled_separator_from_the_InviteNewGuest_screen()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            var sent = BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(home.LogOn(), workspace).send(); // as the logon fetches them
            Assert.True(sent.Success, sent.Message);
            // A doubled separator leaves an empty entry after the address; the assert below finds
            // exactly one permission for the address, so the empty entry invites nobody.
            var screen = new FakeForm<IInviteNewGuest> { Answer = (name, args) => name == "GetTo" ? "carl@example.org;;" : name == "GetMessage" ? "Welcome" : name == "getReadOnly" ? (object)true : null };
            new InviteNewGuestController(GUIManager.createInvoker<IInviteNewGuest>(screen.Form), new InviteNewGuestFormInfo(workspace));

            screen.Raise("load");
            WaitFor(() => screen.Called("SetDefaultMessage"), "the screen offers the invitation");
            screen.Raise("okClicked");

            WaitFor(() => screen.Called("Close"), "the screen closed after the invitation");
            Assert.Single(home.Server.Store.ByName(workspace.Name).Permissions, p => p.Email == "carl@example.org");
        }

        [Fact]
        public void No_guest_is_invited_from_the_InviteNewGuest_screen_while_guest_invites_are_turned_off()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out _);
            var sent = BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(home.LogOn(), workspace).send(); // as the logon fetches them
            Assert.True(sent.Success, sent.Message);
            // getReadOnly is not answered, so FakeForm returns false, the default for its bool
            // result.
            var screen = new FakeForm<IInviteNewGuest> { Answer = (name, args) => name == "GetTo" ? "dora@example.org" : name == "GetMessage" ? "Welcome" : null };
            new InviteNewGuestController(GUIManager.createInvoker<IInviteNewGuest>(screen.Form), new InviteNewGuestFormInfo(workspace));
            // Turned off after the controller is made but before load; a static setting, so it is
            // put back in finally.
            BelnoZo.Business.Settings.AllowInviteGuests = false;
            try
            {
                Func<object[], bool> refused = a => Equals(a[0], ErrorHandling.LogCode.NO_PERMISSION_TO_INVITE);
                screen.Raise("load");
                WaitFor(() => screen.Called("SetMessage", refused), "the screen says no guest may be invited");
                // Cleared so the next wait only sees a refusal that OK produced, not the one from
                // load.
                screen.Calls.Clear();
                screen.Raise("okClicked");

                WaitFor(() => screen.Called("SetMessage", refused), "OK was refused as well");
                // No permission was added for the address, so the refusal also kept the invitation
                // from the server.
                Assert.DoesNotContain(home.Server.Store.ByName(workspace.Name).Permissions, p => p.Email == "dora@example.org");
            }
            finally { BelnoZo.Business.Settings.AllowInviteGuests = true; }
        }
    }
}
