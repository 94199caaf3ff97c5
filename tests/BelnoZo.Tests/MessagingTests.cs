/*
 * Tests messaging at three levels. MessageFactory turns messages to bytes and back. SyncClient
 * handles requests that arrive over an in-memory connection, and MessageHandler runs the matching
 * RequestAction and sends the reply back with the request's ID. Requests also go over a real TLS
 * websocket to a WebSocketSharp server on loopback, where each reply is matched to its request by
 * ID. ReverseEchoAction is the test action for Echo and EchoBehavior is the server end. Loggers
 * are set up before each test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Connection;
using Connection.Client;
using Connection.WebSocketSharp;
using Logging.NLog;
using Messaging;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using WebSocketSharp.Server;
using Xunit;
using EchoRequest = Messaging.Request.Echo;
using EchoResponse = Messaging.Response.Echo;

namespace BelnoZo.Tests
{
    /// <summary>Test action: answers an Echo request with its text reversed.</summary>
    public class ReverseEchoAction : RequestAction<EchoRequest, EchoResponse>
    {
        public ReverseEchoAction(ISyncClient client, EchoRequest request) : base(client, request) { }

        public override EchoResponse Start()
        {
            // With a null Text this throws, and the test below expects the request to get an Error
            // reply all the same.
            var text = Request.Text.ToCharArray();
            Array.Reverse(text);
            // Built with Guid.Empty, yet the test below sees the request's ID on the reply, so the
            // handling code puts the ID in.
            return new EchoResponse(Guid.Empty, ResponseCode.Success, new string(text));
        }
    }

    public class MessagingTests
    {
        public MessagingTests() => Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());

        /// <summary>The accepted end of a connection, in memory: what SyncClient sends is collected.</summary>
        internal class MemoryConnection : IClientConnection
        {
            /// <summary>
            /// Everything SyncClient sends over this connection, kept in order for the test to
            /// take.
            /// </summary>
            public readonly BlockingCollection<byte[]> Sent = new BlockingCollection<byte[]>();
            public Guid ID { get; } = Guid.NewGuid();
            public IPAddress IP => IPAddress.Loopback;
            public event Connection.ConnectionHandler Connected;
            public event DisconnectedEventHandler Disconnected;
            public event DataTransfer DataReceived;
            public event ConnectionError Error;
            public ConnectionStatus GetStatus() => ConnectionStatus.Open;
            public void Close() { }
            public void Connect(ConnectionInfo connectionInfo) { }
            public void Send(byte[] pData) => Sent.Add(pData);
            /// <summary>
            /// Passes a message in as if it had been received, raising DataReceived with its bytes.
            /// </summary>
            public void Receive(IMessage message) => DataReceived?.Invoke(this, message.GetBytes());
            /// <summary>
            /// Waits up to 10 seconds for the next bytes sent and parses them; null when nothing
            /// comes.
            /// </summary>
            public IMessage NextSent() => Sent.TryTake(out var data, 10000) ? MessageFactory.Create(data) : null;
        }

        [Fact]
        public void Message_round_trips_through_the_envelope()
        {
            var request = new EchoRequest("hello") { TaskID = Guid.NewGuid() };
            // The bytes parse back to an EchoRequest with the same ID, TaskID, text and Request
            // type.
            var parsed = Assert.IsType<EchoRequest>(MessageFactory.Create(request.GetBytes()));
            Assert.Equal((request.ID, request.TaskID, "hello", MessageType.Request), (parsed.ID, parsed.TaskID, parsed.Text, parsed.Type));
            // The JSON has no lowercase "id" key.
            Assert.DoesNotContain("\"id\"", request.ToJson());

            var ack = Assert.IsType<Messaging.Response.ACK>(MessageFactory.Create(new Messaging.Response.ACK(request.ID, ResponseCode.DirectoryNotEmpty).GetBytes()));
            Assert.Equal((request.ID, ResponseCode.DirectoryNotEmpty, MessageType.Response), (ack.ID, ack.Status, ack.Type));
            // An envelope whose name matches no known message gives null instead of throwing.
            Assert.Null(MessageFactory.Create(System.Text.Encoding.UTF8.GetBytes("{\"type\":2,\"name\":250}")));
        }

        [Fact]
        public void Incoming_request_runs_its_action_and_the_reply_carries_its_id()
        {
            // Loads the message actions before any request is handled; the test relies on it
            // finding ReverseEchoAction for Echo.
            new MessageProvider().Load(new List<AssemblyName>());
            var connection = new MemoryConnection();
            // With ConnectionInfo set, received messages other than Ping reach MessageReceived
            // (compare the Ping test).
            var client = new SyncClient(connection) { ConnectionInfo = new ConnectionInfo() };
            // Every message goes to MessageHandler, which runs the action and sends the reply over
            // the connection.
            client.MessageReceived += async (c, m) => await MessageHandler.Handle(c, m);

            var request = new EchoRequest("abc");
            connection.Receive(request);
            // The handler is asynchronous, so the test waits for the reply in the sent queue.
            var reply = Assert.IsType<EchoResponse>(connection.NextSent());
            Assert.Equal((request.ID, "cba"), (reply.ID, reply.Text));

            // When the action fails, the request still gets a reply, with an error status.
            var failing = new EchoRequest(null);
            connection.Receive(failing);
            var failed = Assert.IsType<EchoResponse>(connection.NextSent());
            Assert.Equal((failing.ID, ResponseCode.Error), (failed.ID, failed.Status));
        }

        [Fact]
        public void Ping_is_answered_before_the_connection_info_is_set_and_other_messages_are_not()
        {
            var connection = new MemoryConnection();
            // No ConnectionInfo is set on this client.
            var client = new SyncClient(connection);
            var received = 0;
            client.MessageReceived += (c, m) => received++;
            // Before ConnectionInfo is set, this request is not passed on to MessageReceived.
            connection.Receive(new EchoRequest("ignored"));
            var ping = new Messaging.Request.Ping();
            connection.Receive(ping);
            // Ping gets a Pong with the same ID even without ConnectionInfo.
            var pong = Assert.IsType<Messaging.Response.Pong>(connection.NextSent());
            Assert.Equal(ping.ID, pong.ID);
            // Neither the Echo nor the Ping reached MessageReceived.
            Assert.Equal(0, received);
        }

        /// <summary>Loopback sync server end: answers Echo with the text and the location name of the handshake.</summary>
        public class EchoBehavior : WebSocketBehavior
        {
            protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
            {
                // Every incoming message is taken to be an EchoRequest.
                var request = (EchoRequest)MessageFactory.Create(e.RawData);
                // The text "fail" answers with FileNotFound, so the client's error path can be
                // tested.
                var status = request.Text == "fail" ? ResponseCode.FileNotFound : ResponseCode.Success;
                // Sends the text back with the x-Location-Name header of the handshake after a
                // "|", so "one" from test-pc comes back as "one|test-pc".
                Send(new EchoResponse(request.ID, status, request.Text + "|" + Context.Headers["x-Location-Name"]).GetBytes());
            }
        }

        internal static WebSocketServer StartServer(out int port)
        {
            // Port 0 lets the OS pick a free port; the listener is stopped right away so that the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The last argument makes the server accept secure websocket connections only.
            var server = new WebSocketServer(IPAddress.Loopback, port, true);
            // TLS uses TestCertificate below, and only TLS 1.2 is enabled.
            server.SslConfiguration.ServerCertificate = new X509Certificate2(Convert.FromBase64String(TestCertificate), "test");
            server.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            // The service path the sync client connects to.
            server.AddWebSocketService<EchoBehavior>("/api/storage/SyncServer");
            server.Start();
            return server;
        }

        internal static SyncClient ConnectClient(int port)
        {
            // Makes SyncClient build its connection from ConnectionProvider; this must happen
            // before the client is created.
            ConnectionFactory.SetConnection<ConnectionProvider>();
            var client = new SyncClient();
            var connected = new ManualResetEventSlim();
            client.Connected += c => connected.Set();
            // LocationName test-pc is what EchoBehavior reads back from the handshake header; the
            // auth token list is empty.
            client.Connect(new ConnectionInfo { Hostname = "127.0.0.1", Port = port, KeepAliveSeconds = 30, AuthTokens = new List<string>(),
                ClientVersion = new Version(1, 2), LocationId = Guid.NewGuid(), LocationName = "test-pc" });
            // The test waits up to 20 seconds for the Connected event before using the client.
            Assert.True(connected.Wait(20000), "websocket did not open");
            return client;
        }

        [Fact]
        public async Task Request_over_the_websocket_gets_its_reply_by_id()
        {
            var server = StartServer(out var port);
            var client = ConnectClient(port);
            try
            {
                // Two requests at once; each reply is matched to its request by ID and the results
                // come in the order asked.
                var replies = await Task.WhenAll(client.Request<EchoResponse>(new EchoRequest("one")), client.Request<EchoResponse>(new EchoRequest("two")));
                Assert.Equal(new[] { "one|test-pc", "two|test-pc" }, new[] { replies[0].Text, replies[1].Text });
                // Answered requests are no longer counted as pending.
                Assert.Equal(0, client.CurrentRequestCount);

                // A reply with a status other than Success surfaces as a SyncException with that
                // code.
                var error = await Assert.ThrowsAsync<SyncException>(() => client.Request<EchoResponse>(new EchoRequest("fail")));
                Assert.Equal(ResponseCode.FileNotFound, error.Code);
            }
            finally
            {
                // Runs in finally so that a failing assertion still closes the client and stops
                // the server.
                client.Close();
                server.Stop();
            }
            Assert.Equal(ConnectionStatus.Closed, client.Status);
            // After Close, a new request fails with the Disconnect code.
            var closed = await Assert.ThrowsAsync<SyncException>(() => client.Request<EchoResponse>(new EchoRequest("late")));
            Assert.Equal(ResponseCode.Disconnect, closed.Code);
        }

        // Self-signed certificate for CN=localhost (test only), PKCS#12 with password "test".
        internal const string TestCertificate = "MIIJSQIBAzCCCQ8GCSqGSIb3DQEHAaCCCQAEggj8MIII+DCCA68GCSqGSIb3DQEHBqCCA6AwggOcAgEAMIIDlQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQIrlF9Fi/cDJYCAggAgIIDaO81jPDQFRbPPbhOFrgpILbl0pUiK7C5AnBUHKB9DBwY3Qb7Suv0jH9hCX6pO2z64A0mUPyPCcLhOlUxJ0e+S1ljg7abswYfjb/7DTIa+FxoIvpV9CENITtpO5FumcBb+Imq+cTWLTuUgKNoWw23QLsNojqZI3mSDSjeoevlod1jgxrBX+0k4JHil/2Oki8h7R0jUKZP0kguxl7+DZr7CSnZIYMMlN3pmADWugToBaMyZQzIQ006YQpBZjxRli9uLISbcoiz0MbmdSxEio5NA7yY+/0d+G3nh/uuqpWFXj5H/tMv+v6QA4QEu639NDbDp4a5Pg8QKr1ViEZgpH8mAcrOq8xJvl0WbW/vWxwRu6WRlmuz0MalnSdRH9izDBJlPSlfpplBxL42anwfa+E88rQGRD4mHKvXHR5jqEwO1rqdOguJsczMTr0AiG/VldPLe4szGzcrbbWvWTkgAFfkDiEVv5FVsbdr3KZWIDj8hTz2LYjulprDoVBiV/RYi1MXbJPyjIqFl9EYlEOJTjKqm1S3TyqMH/qvzWzj0dtIQgI0QJj4whQ6NuBN10YctorxH2mVJmDKBuze10UFihoOU6v76PrP4e4zb2Ci8EzNFalHWDxbAizJ0dlSSTjtalTlXCyJ+jwvxgXvkOuoXeetXvfDLBqm+MdhdatZ+ywEjF4KystAg5OZHUr1kV75giR8M5vkuukF+SKoYXi3Ax1PhxpVBShgna1xvPxF5TOPcM9WwrgFwjq6tGRMl9p71dKR+WecdHlvFrb0LPAHyZy8eRWNo6jCIZC8RVQw5emvoh6uzxDqA8DMcb0Io1re/rM9tJRe3N1nM+p4IxN9D3aaV4MXYXzmc9ZENqO/+x2SbsZA4hUnfdI8s/zjC7JPIFxGLNwUNqyauqnkug5rhUKsO2eo0UhWAsnG9mxzYG5+3kyVZVK1ogaFDAlpC73c30Cu9aDjSyEaFP2jMceStJ59cgGt4Yui9eLy/9qJ89adkVHJQB/C0dtP90jrgbz2Dhktm3LlAzQRzApeKQXZVYk1uKKGGnM17b0uoUdzMDK7CLafJxcm2AhQjSgSW7soHn75kOY+qhJ7nai8HFTOw6jqj/AT23uNFGZtXN6ox6uu9A9Tf7QAxzVlrHWDBGcC1PLAn54kusbmO09QMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTuMIIE6jAcBgoqhkiG9w0BDAEDMA4ECPLvIs2+7W5yAgIIAASCBMg7Sq/eP5meZXU0wtl3KiU6uKyrPW8yv/EIZQAwXT2vWO73V42tb1hTrW9tvi8sQUlTkJvGX2QXjgLnjxE+iJXuSqrbnUhG0/HKd0PbKHSy9LNQWfO2x6gk0ShXNDbCs5/1+IMSF+D08TislAsYwk0QmGHGOmRepv9WfCkKXASUMBOaZ3NWwYXAIOc6yiR5vg6tbHu6sM2KOLzR33YNxtZqw4+dGzJH+5NX6omDwwzK8GzIO8vKoAk84wch4dkFFRmaRRWO2SoCdkYcFN5uCilf5EUBTT+UWIcGRsFm11bgST1ikdaO8eMIt3SGoLuU+db5/jfDa6wErXhtqFRonJudsUo/JWkdMNmMhefdDMTjc8kfu9RP1F3yk1ao4t55sWuAO3mt5+hp3b6wBl1j6ROHs6RHtiLm7bqPOwLTL4/mUmCuK4OlQhhu/pMy2vLYUbboYcH798vS1k6WPRVcD6xSTS1rJfDllJRXfVA+EQjyWLRdr4xHFnwYxZrY2A2X2aiXfdhFvvckNmC24GQF1ijTyisKZKkQ0qlZpsvYo8/KsCocWifw6jvHvcQTr+3QBikIdFGoos8gV5nZyrhnBwFgf5FjBCiriPSFrnjOXpZww6s+QZxdrbLqHHHFpGp9enoASwNRrwRVMzYV+ygfh/mEP0CIZdeaRFtPLk3+/J8TTWor1PuOIq0r1jOQ4ppbDNYCa4xFLE2lg3IN4Xgfpc4OhSU7yJ69s+CIKdsjhpx89lBFRB/XfVXzx53CYu3TNns+131gUGt2/zT1EP9uQWDiimQ7MYhyxTvYdLXSQwoKIl4gGZOg1wXtO0e3/D8hTMAbvy8Kjm3RjNJwMfHrzdJORADm+SMKlOGA1OB5KHRUqSWJQsbachcDg+1bn+7wmR2PWFANkKZUdmIy36az+mq28zZLrhaGOSjZ//xwl4Lk6teecNs1PPuWrTvpcRe37wwadofya27ww9MWRhIDxbHQI4NJxWUU4xFGIN3J3EdiQpynN0unEz/DALiqMTAt07rTNmTuSC+Kb4YrzDoZdWmiwK0k2hF9I/pn09dRvj8Fj+U0jKpYp0+j8rnmznq6rCjlqHTELhDgutNw+un8ujPe6xl8e8eZ3I2EN6VIGCbeB6QijutghtsJwdmjRAWXLfe8QXWRAlhzJWXg0CGlzoHHnkRG68ZsWGdZNi2d4g+kg63zh0dYKnGuoqmxJTnuk3a4MGjqm5dUxDFPqqzZPq2Ig/s781ZEA2+cmnfu9QBs1nDl0uka4kK6FusxQhpIA2E6EFfFMut1JrxsEH9IK0LMShJAefDQr+p7pynRljk25ByqsNuSrPDKQ5DCvHnacSjgAPELcJhUwzaNtMEnSSzOzZubI3spI2C/GUIUOwISEpUbzCnLQagW0z9x7xl5OXK2SnwYJ2vZg/E+pwnZJ3YY/I7sI1lOtaRD4NjzoBXtHnlljNfuKTIJ4LdsCy8rxX99eMRO9nSB240Q4DCcm3esno3rLaGSxCFv0DNbx6dtpR6MPYKez4B0ThhwN6GW8n5DU6HVttlfe67/LVe2SM8HSmrGsET5ISdEcjMganqabH0vQcnEm5lPUIozhBfpJGWGJpqcol833uVuIbBTeg/eSY3Q1YCsy4sxJTAjBgkqhkiG9w0BCRUxFgQUzt+nklzE6rWmF9SC9N4BBuGZokowMTAhMAkGBSsOAwIaBQAEFFJNXcHMbxAdMxLEFPD3nQJCDijnBAiwnUk2l6eJJQICCAA=";
    }
}
