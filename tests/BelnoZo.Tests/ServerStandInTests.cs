using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ClientAPI;
using AccountApi = ClientAPI.Account.AccountApi;
using ClientAPI.Client.Polling;
using ClientAPI.Client.Providers;
using ClientAPI.Exceptions;
using ClientAPI.Logon;
using ClientAPI.Permission;
using ClientAPI.Providers;
using ClientAPI.Request;
using ClientAPI.Response.Pipe;
using ClientAPI.Workspace;
using Messaging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using Sync.Node;
using Xunit;
using Req = Sync.Messaging.Messages.Request;
using Resp = Sync.Messaging.Messages.Response;
using Events = Sync.Messaging.Messages.Events;

namespace BelnoZo.Tests
{
    /// <summary>The client's own API and sync client against the server stand-in (stubs/BelnoZoServer) on loopback.</summary>
    [Collection("ClientAPI static URIs")]
    public class ServerStandInTests : IDisposable
    {
        private readonly BelnoZoServer.Server server;
        private readonly int port;
        private readonly Uri controller;
        private readonly Version version = new Version(2, 1);

        /// <summary>The tasks ClientAPI has no class for, as BelnoZo.Business sends them.</summary>
        private class CreateFileserver : ControllerTokenRequest
        {
            public CreateFileserver(string token, string label) : base(token) => Params.Add("FileserverLabel", label);
        }

        private class PlainPassword : IEncryptionProvider
        {
            public string Encrypt(string value) => value;
            public string Decrypt(string value) => value;
        }

        private class Logged : IAccountInfoProvider
        {
            public AccountInfo Account;
            public System.Collections.Generic.IEnumerable<AccountInfo> GetLoggedOnAccountInfos() => new[] { Account };
            public System.Collections.Generic.IEnumerable<AccountInfo> GetLoggedOffAccountInfos() => new AccountInfo[0];
        }

        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        public ServerStandInTests()
        {
            port = FreePort();
            var httpPort = FreePort();
            server = new BelnoZoServer.Server(port, httpPort);
            server.Store.AddAccount("ann@example.org", "s3cret", "Ann", "Lee", true);
            server.Start();
            controller = new Uri($"http://127.0.0.1:{httpPort}/ctrller/api.php");
            Api.Initialize(controller, new Uri($"http://127.0.0.1:{httpPort}/storage/api.php"));
        }

        public void Dispose() => server.Dispose();

        private string Logon(string password = "s3cret") => new LogonApi(new RequestFactory(controller), new PlainPassword()).Logon("ann@example.org", password);

        [Fact]
        public void Logon_gives_a_token_that_reads_the_account()
        {
            var info = new AccountApi(new RequestFactory(controller), Guid.NewGuid(), version).GetAccountInfo(Logon(), true);

            Assert.Equal(("ann@example.org", "Ann", "Lee", true, false), (info.Email, info.FirstName, info.LastName, info.Confirmed, info.IsTrial));
        }

        [Fact]
        public void Wrong_password_unknown_token_and_taken_label_are_refused()
        {
            Assert.Equal(Status.NotLoggedIn, Assert.Throws<NotLoggedOnException>(() => Logon("wrong")).Status);
            Assert.Throws<NotLoggedOnException>(() => new AccountApi(new RequestFactory(controller), Guid.NewGuid(), version).GetAccountInfo("no-such-token", false));

            var token = Logon();
            Assert.Equal(Status.Success, new RequestFactory(controller).Send<ClientAPI.Response.GetFileservers>(new CreateFileserver(token, "Docs")).Status);
            Assert.Equal(Status.FileserverLabelExists, new RequestFactory(controller).Send<ClientAPI.Response.GetFileservers>(new CreateFileserver(token, "docs")).Status);
        }

        [Fact]
        public void Created_workspace_is_listed_with_its_owner_permission_and_polled_by_the_other_location()
        {
            var token = Logon();
            var created = new RequestFactory(controller).Send<ClientAPI.Response.GetFileservers>(new CreateFileserver(token, "Team Docs")).Fileservers.Single();

            var listed = new WorkspaceApi(null).GetFileservers(token).Single();
            Assert.Equal((created.Name, "Team Docs", "ann@example.org"), (listed.Name, listed.Label, listed.OwnerEmail));
            Assert.Equal(controller.Authority, listed.StorageApiUrl.Authority);
            var permission = new PermissionAPi(new RequestFactory(controller)).GetPermissions(token, "ann@example.org", created.Name).Single();
            Assert.Equal(AccessType.ReadWrite, permission.AccessType);

            var poller = new ApiPoller(null, 60, Guid.NewGuid(), version);
            poller.SetAccountsInfoProvider(new Logged { Account = new AccountInfo { Email = "ann@example.org", Token = token, IsLoggedOn = true } });
            var news = new ConcurrentQueue<NewWorkspace>();
            poller.WorkspaceCreated += (s, e) => news.Enqueue(e.PipeMessage);
            poller.Poll();
            poller.Poll();
            Assert.Equal((created.Name, "Team Docs"), (news.Single().WorkspaceName, news.Single().WorkspaceLabel));
        }

        [Fact]
        public async Task Upload_from_one_location_reaches_the_other_through_events_nodes_and_data()
        {
            var token = Logon();
            var ws = new RequestFactory(controller).Send<ClientAPI.Response.GetFileservers>(new CreateFileserver(token, "Shared")).Fileservers.Single().Name;
            var content = System.Text.Encoding.UTF8.GetBytes("hello");
            var a = MessagingTests.ConnectClient(port);
            var b = MessagingTests.ConnectClient(port);
            try
            {
                // The uploading client hands out its file's bytes when the server asks for them.
                a.MessageReceived += (c, m) =>
                {
                    if (m is Req.FileDataRequest ask)
                        c.Send(new Resp.FileDataRequest(ask.ID, ResponseCode.Success, content.Skip((int)ask.StartByte).Take((int)(ask.StopByte - ask.StartByte)).ToArray()));
                };
                var pushed = new TaskCompletionSource<Events.Event.WorkspaceUpdated>();
                b.MessageReceived += (c, m) => { if (m is Events.Event.WorkspaceUpdated u) pushed.TrySetResult(u); };
                var refused = await Assert.ThrowsAsync<SyncException>(() => a.Request<ACK>(new Req.Auth("no-such-token")));
                Assert.Equal(ResponseCode.AuthenticationFailed, refused.Code);
                await a.Request<ACK>(new Req.Auth(token));
                await b.Request<ACK>(new Req.Auth(token));
                await b.Request<ACK>(new Events.Subscribe.WorkspaceUpdated(ws, ""));

                var syncA = await a.Request<Resp.SyncRequest>(new Req.SyncRequest(ws));
                var idA = Guid.Parse(syncA.SyncId);
                Assert.True(syncA.Allowed && syncA.FullSyncRequired);
                await a.Request<ACK>(new Req.UpdateNode { TaskID = idA, Node = new JsonNodeInfo { Path = "docs", Type = IO.NodeType.Directory } });
                await a.Request<ACK>(new Req.UpdateNode { TaskID = idA, Node = new JsonNodeInfo { Path = "docs/a.txt", Mtime = 1700000000, Size = content.Length, Hash = "", Type = IO.NodeType.File } });
                var notEmpty = await Assert.ThrowsAsync<SyncException>(() => a.Request<ACK>(new Req.Delete(idA, "docs", IO.NodeType.Directory, ws)));
                Assert.Equal(ResponseCode.DirectoryNotEmpty, notEmpty.Code);
                await a.Request<ACK>(new Req.SetGetEventsConfirmation(idA));
                await a.Request<Resp.SyncReport>(new Req.SyncReport(idA, ws, Sync.Messaging.SyncResult.Success, Sync.Messaging.SyncType.FullSync, null));

                Assert.True(pushed.Task.Wait(10000), "no WorkspaceUpdated push");
                var syncB = await b.Request<Resp.SyncRequest>(new Req.SyncRequest(ws));
                var idB = Guid.Parse(syncB.SyncId);
                var events = (await b.Request<Resp.GetNewEvents>(new Req.GetNewEvents(idB, ws))).Events;
                Assert.Equal(new[] { "docs New Directory", "docs/a.txt New File" }, events.Select(e => $"{e.Path} {e.EventType} {e.NodeType}"));
                var nodes = (await b.Request<Resp.GetNodes>(new Req.GetNodes(idB, new System.Collections.Generic.List<string> { "docs/a.txt", "docs/none" }, ws))).Nodes;
                Assert.Equal((Sync.Utilities.HashCalculator.CalculateHashForByteData(content), 5L, 1700000000L), (nodes[0].Hash, nodes[0].Size, nodes[0].Mtime));
                Assert.Null(nodes[1]);
                var data = await b.Request<Resp.FileDataRequest>(new Req.FileDataRequest(idB, "docs/a.txt", 1, 4, ws));
                Assert.Equal("ell", System.Text.Encoding.UTF8.GetString(data.Data));
            }
            finally
            {
                a.Close();
                b.Close();
            }
        }
    }
}
