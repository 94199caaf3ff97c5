/*
 * Tests run the client's workspace layer against an in-process BelnoZoServer bound to free
 * loopback ports. The constructor adds one account to the server's store, starts the server and
 * points the static Api at its HTTP port. It then logs that account on through ClientAccounts and
 * builds ClientWorkspaces and its factory over one shared workspace unit-of-work factory. Each
 * test reads what was persisted through a new ClientRoamingUnitOfWork rather than trusting the
 * objects in memory. Being in the named xUnit collection keeps these tests from running in
 * parallel with other tests of that collection, which also set the static API URIs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Client.Accounts;
using Client.Logon;
using Client.Vault;
using Client.Workspace;
using Client.Workspace.Acl;
using Client.Workspace.Factory;
using ClientAPI;
using ClientAPI.Account;
using ClientAPI.Client.Polling;
using ClientAPI.Client.Providers;
using ClientAPI.Logon;
using ClientAPI.Workspace;
using DB.Client.Factory;
using DB.Client.UoW;
using DB.Client.Workspace.UnitOfWork.Factory;
using Xunit;
using ClientSettings = Client.Settings.Settings;

namespace BelnoZo.Tests
{
    /// <summary>Client.Workspace (029): workspaces kept in step with the server stand-in and stored in roaming.db.</summary>
    [Collection("ClientAPI static URIs")]
    public class ClientWorkspaceTests : IDisposable
    {
        private readonly BelnoZoServer.Server server;
        /// <summary>
        /// A random address per instance gives each run its own account, and the workspace labels
        /// built from it differ between runs.
        /// </summary>
        private readonly string email = Guid.NewGuid().ToString("N") + "@mail.test";
        private readonly BelnoZoServer.Account owner;
        private readonly ClientAccounts accounts;
        private readonly ClientWorkspaces<IClientWorkspace<IClientVault>, IClientVault> workspaces;
        private readonly ClientWorkspaceFactory<IClientWorkspace<IClientVault>, IClientVault> factory;
        private readonly ClientSettings settings = new ClientSettings(new ClientUnitOfWorkFactory());

        /// <summary>
        /// Binds a listener to port 0 so the OS picks an unused port, reads which port it got, and
        /// releases it for the caller to bind.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        public ClientWorkspaceTests()
        {
            ClientHome.Use();
            // Only the HTTP port is kept, because both API URIs below are built from it; the other
            // port is only handed to the server.
            var httpPort = FreePort();
            server = new BelnoZoServer.Server(FreePort(), httpPort);
            // The account must exist in the store before logon, and logon below uses the same
            // email and password.
            owner = server.Store.AddAccount(email, "s3cret", "Ann", "Lee", true);
            server.Start();
            var controller = new Uri($"http://127.0.0.1:{httpPort}/ctrller/api.php");
            Api.Initialize(controller, new Uri($"http://127.0.0.1:{httpPort}/storage/api.php"));

            var log = Logging.LogManager.GetClassLogger(typeof(ClientWorkspaceTests));
            var logon = new LogonController(new LogonApi(new RequestFactory(controller), new ClientApiEncryptionProvider()), log);
            var poller = new ApiPoller(null, 60, Guid.NewGuid(), new Version(1, 0));
            accounts = new ClientAccounts(log, new AccountApi(Guid.NewGuid(), new Version(1, 0)), poller, logon);
            // ClientAccount takes the password in the form encryptWithOSCredential returns. If the
            // single logon fails, this assertion fails the constructor and so every test in the
            // class.
            var password = Encryption.Crypter.encryptWithOSCredential("s3cret");
            Assert.True(accounts.Logon(new IClientAccount[] { new ClientAccount(Guid.NewGuid(), email, password, "srv", "", "") }).Single().IsLoggedOn);

            var units = new ClientWorkspaceUnitOfWorkFactory();
            // The factory and ClientWorkspaces are given the same `units` instance, so workspaces
            // created either way go through one unit-of-work factory.
            factory = new ClientWorkspaceFactory<IClientWorkspace<IClientVault>, IClientVault>(new IO.filesystem.unix.mac.Path.MacRelativePathFactory(), units);
            workspaces = new ClientWorkspaces<IClientWorkspace<IClientVault>, IClientVault>(new Acls(log, accounts),
                settings, log, accounts, new WorkspaceApi(log), logon, poller, null, units, factory);
        }

        public void Dispose() => server.Dispose();

        /// <summary>
        /// Opens its own roaming unit of work per call, so it sees what has been written rather
        /// than cached objects; the last test expects null once a workspace is destroyed.
        /// </summary>
        private static DB.Client.Entity.Workspace Stored(string name)
        {
            using (var uow = new ClientRoamingUnitOfWork())
                return uow.Workspaces.GetByName(name);
        }

        [Fact]
        public void AnAclKeepsItsWorkspaceKeyThroughSaveAndReload()
        {
            // The ACL is saved and reloaded in place, then read again by ID with the same crypt
            // key string given at creation; both reads must give back "workspace key".
            var acl = Acl.Create(Guid.NewGuid(), Guid.NewGuid(), "workspace key", "crypt key");
            acl.UpdateChanges();
            acl.ReLoad();
            Assert.Equal("workspace key", acl.WorkspaceKey);
            Assert.Equal("workspace key", Acl.GetFromDB(acl.ID, "crypt key").WorkspaceKey);
        }

        [Fact]
        public void ServerWorkspacesAreStoredWithAnAclAndFollowALabelChange()
        {
            var ws = server.Store.CreateWorkspace(owner, "Docs " + email);
            // A unique name lets GetByName and Stored find only this test's workspace in the
            // shared database.
            ws.Name = "fs-" + Guid.NewGuid().ToString("N");
            // Pulls the workspaces of every logged-on account from the server and stores the new
            // one, its storage URL on the loopback host and one ACL row for its ID.
            workspaces.CheckAllLoggedOnAccountsForPermissions();

            var workspace = workspaces.GetByName(ws.Name);
            Assert.Equal(ws.Label, workspace.Label);
            Assert.Equal("127.0.0.1", workspace.StorageApiUrl.Host);
            var row = Stored(ws.Name);
            Assert.Equal(workspace.ID.ToString(), row.ID);
            Assert.Equal(workspace.StorageApiUrl.ToString(), row.StorageApiUrl);
            using (var uow = new ClientRoamingUnitOfWork())
                Assert.Single(uow.Acls.Find(a => a.WorkspaceID == row.ID));

            // After the label changes on the server, a second sync must update the same in-memory
            // instance and its stored row rather than create a new workspace.
            ws.Label = "Renamed " + email;
            workspaces.CheckAllLoggedOnAccountsForPermissions();
            Assert.Same(workspace, workspaces.GetByName(ws.Name));
            Assert.Equal(ws.Label, workspace.Label);
            Assert.Equal(ws.Label, Stored(ws.Name).Label);
        }

        [Fact]
        public async System.Threading.Tasks.Task ARecreatedWorkspaceKeepsItsStoredIdAndUrlUntilDestroyed()
        {
            var name = "ws-" + Guid.NewGuid().ToString("N");
            // The two descriptors differ only in the storage URL, so the second creation shows
            // what is kept from the first.
            ClientWorkspaceCreateDescriptor Describe(Uri url) =>
                new ClientWorkspaceCreateDescriptor { Name = name, Label = "A", StorageApiUrl = url, Settings = settings, Accounts = accounts };
            var first = factory.CreateWorkspace(Guid.NewGuid(), Describe(new Uri("http://127.0.0.1:1/storage/api.php")));
            // A new Guid and a null URL are passed, yet the assertions expect the ID and URL
            // stored by the first creation.
            var again = factory.CreateWorkspace(Guid.NewGuid(), Describe(null));
            Assert.Equal(first.ID, again.ID);
            Assert.Equal(first.StorageApiUrl, again.StorageApiUrl);
            await Assert.ThrowsAsync<InvalidOperationException>(() => again.Open()); // no vault set

            // The replica ID is read before Destroy because the row is gone afterwards; the final
            // check shows Destroy removes the linked local replica too.
            var replicaID = Stored(name).LocalReplicaID;
            await again.Destroy();
            Assert.Null(Stored(name));
            using (var uow = new ClientRoamingUnitOfWork())
                Assert.Null(uow.LocalReplicas.Get(replicaID));
        }
    }
}
