/*
 * Tests open a workspace connection from the client side to a WebSocketSharp server running TLS on
 * a free loopback port, then check what that server received. The constructor loads the message
 * types and selects ConnectionProvider before any manager is built. LogonBehavior answers every
 * message with an ACK carrying the message's ID, and TokenProvider supplies one fixed token
 * through WorkspaceConnectionProviders. One test sees the logon and its path subscription succeed;
 * the other sees a refused token leave no connection behind.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using AuthenticatedConnection;
using AuthenticatedConnection.Auth;
using AuthenticatedConnection.Providers;
using ClientConnection.IOCContainers;
using Connection;
using Connection.Client;
using Connection.WebSocketSharp;
using Connection.Workspace.Manager;
using Logging.NLog;
using Messaging;
using Messaging.Enum;
using Messaging.Response;
using Unity;
using WebSocketSharp.Server;
using Xunit;
using Auth = Sync.Messaging.Messages.Request.Auth;
using Subscribe = Sync.Messaging.Messages.Events.Subscribe.WorkspaceUpdated;

namespace BelnoZo.Tests
{
    /// <summary>AuthenticatedConnection (025), Connection.Workspace (023) and ClientConnection (061) over 038.</summary>
    public class ConnectionWorkspaceTests
    {
        public ConnectionWorkspaceTests()
        {
            Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            new MessageProvider().Load(new List<AssemblyName> { typeof(Auth).Assembly.GetName() });
            ConnectionFactory.SetConnection<ConnectionProvider>();
        }

        /// <summary>Loopback sync server end: accepts the token "good" only and acknowledges subscriptions.</summary>
        public class LogonBehavior : WebSocketBehavior
        {
            /// <summary>
            /// Static because the server creates behavior instances itself; the queue is shared by
            /// both tests and never cleared, so the checks use Contains rather than counts.
            /// </summary>
            internal static readonly ConcurrentQueue<IMessage> Received = new ConcurrentQueue<IMessage>();

            protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
            {
                var message = MessageFactory.Create(e.RawData);
                Received.Enqueue(message);
                // Only an Auth whose token is not "good" gets AuthenticationFailed; every other
                // message, subscriptions and an Auth with "good" included, gets Success. For
                // example, the token "bad" in the second test is refused.
                var status = message is Auth auth && auth.Token != "good" ? ResponseCode.AuthenticationFailed : ResponseCode.Success;
                Send(new ACK(message.ID, status).GetBytes());
            }
        }

        /// <summary>A stand-in for the program's provider (061 AuthInfoProvider), which reads the accounts of Client.Accounts.</summary>
        private class TokenProvider : AuthInfoProvider
        {
            private readonly string token;
            public TokenProvider(string token) { this.token = token; WebRequestTimeOut = 10000; }
            public override List<AuthInfo> GetAuthInfo() => new List<AuthInfo> { new AuthInfo { UserName = "a@b.c", Token = token } };
        }

        /// <summary>
        /// Picks a free port the same way FreePort does, then serves TLS 1.2 only, using the shared
        /// test certificate with password "test", and LogonBehavior on the sync server path.
        /// </summary>
        private static WebSocketServer StartServer(out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new WebSocketServer(IPAddress.Loopback, port, true);
            server.SslConfiguration.ServerCertificate = new X509Certificate2(Convert.FromBase64String(MessagingTests.TestCertificate), "test");
            server.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            server.AddWebSocketService<LogonBehavior>("/api/storage/SyncServer");
            server.Start();
            return server;
        }

        private static IWorkspaceConnectionManager Manager() =>
            new WorkspaceConnectionManagerContainer().GetContainer(new ConnectionInfo { ClientVersion = new Version(1, 0), LocationId = Guid.NewGuid(), LocationName = "pc" })
                .Resolve<IWorkspaceConnectionManager>();

        /// <summary>
        /// Ties the token to the port of the server started by the same test.
        /// </summary>
        private static WorkspaceConnectionProviders Providers(string token, int port) =>
            new WorkspaceConnectionProviders { AuthInfoProvider = new TokenProvider(token), ConnectionInfoProvider = new ConnectionInfoProvider("127.0.0.1", port, true) };

        [Fact]
        public void Workspace_connection_logs_on_and_subscribes_its_paths()
        {
            var server = StartServer(out var port);
            try
            {
                var manager = Manager();
                manager.CreateConnectionForWorkspace("ws1", new List<string> { "docs" }, "127.0.0.1", Providers("good", port), 30);

                // The connection created above must be findable by workspace name, with the
                // account from TokenProvider in its auth context.
                var connection = manager.GetExistingConnectionForWorkspace("ws1");
                Assert.Equal(new[] { "a@b.c" }, connection.AuthContext.GetAccounts());
                var received = LogonBehavior.Received.ToList();
                Assert.Contains(received, m => m is Auth a && a.Token == "good");
                // The subscription carries the workspace name and the one path passed to
                // CreateConnectionForWorkspace.
                Assert.Contains(received, m => m is Subscribe s && s.WorkspaceName == "ws1" && s.Path == "docs");
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion throws.
                server.Stop();
            }
        }

        [Fact]
        public void Refused_token_gives_no_workspace_connection()
        {
            var server = StartServer(out var port);
            try
            {
                var manager = Manager();
                // The server's AuthenticationFailed ACK must surface as
                // ConnectionAuthenticationException from the create call.
                Assert.Throws<ConnectionAuthenticationException>(() =>
                    manager.CreateConnectionForWorkspace("ws2", new List<string> { "" }, "127.0.0.1", Providers("bad", port), 30));
                // A failed logon must leave no entry: the manager reports no connection, and
                // asking for it throws ConnectionNotFoundProviderException.
                Assert.False(manager.ConnectionExistsForWorkspace("ws2"));
                Assert.Throws<ConnectionNotFoundProviderException>(() => manager.GetExistingConnectionForWorkspace("ws2"));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
