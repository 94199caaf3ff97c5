/*
 * Tests the client API request classes against a loopback HTTP listener. The listener answers
 * every POST with one fixed XML reply and records each URL-encoded form it receives. Most tests
 * build an API object on a RequestFactory aimed at that listener, make one call, and check both
 * the parsed result and the posted fields. The poll and dashboard-log tests go through
 * Api.Initialize, which sets process-wide URIs, so this class runs in a collection of its own. One
 * test runs BelnoZoServer.Server instead, to check that a token can be used against a server that
 * keeps account state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClientAPI;
using ClientAPI.Client.Polling;
using ClientAPI.Client.Providers;
using ClientAPI.DashboardLog;
using ClientAPI.Logon;
using ClientAPI.Permission;
using ClientAPI.Providers;
using ClientAPI.Response.Pipe;
using Xunit;
using AccountApi = ClientAPI.Account.AccountApi;

namespace BelnoZo.Tests
{
    // Api.Initialize sets process-wide URIs, so these tests run one at a time in one class.
    [Collection("ClientAPI static URIs")]
    public class ClientApiTests
    {
        /// <summary>
        /// The start of a success reply. Each test appends its own elements and the closing
        /// Response tag.
        /// </summary>
        private const string Ok = "<Response><Status>Success</Status><Message>ok</Message>";

        /// <summary>Answers every form POST on 127.0.0.1 with one XML reply and keeps the forms it got.</summary>
        private sealed class ApiServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly List<Dictionary<string, string>> Forms = new List<Dictionary<string, string>>();
            public readonly Uri Uri;

            public ApiServer(string reply)
            {
                // Binding to port 0 makes the OS choose a free port. The port is read back and
                // released so HttpListener can use it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Uri = new Uri($"http://127.0.0.1:{port}/ctrller/api.php");
                // The prefix covers every path on the port, so the path inside Uri needs no
                // matching entry on the listener.
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // The background thread answers requests one at a time. Dispose closes the
                // listener, GetContext then throws, and the empty catch ends the loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var ctx = listener.GetContext();
                            var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                            // Splits the body on '&' and then on '=' and decodes each value. A '+'
                            // is turned back into a space before unescaping, as form encoding
                            // requires.
                            lock (Forms) Forms.Add(body.Split('&').Select(p => p.Split('=')).ToDictionary(
                                p => p[0], p => Uri.UnescapeDataString(p[1].Replace('+', ' '))));
                            var bytes = Encoding.UTF8.GetBytes(reply);
                            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            ctx.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => listener.Close();
        }

        /// <summary>
        /// Encrypt and Decrypt both reverse the string. A test passes "terces" and can then expect
        /// "secret" at the server.
        /// </summary>
        private sealed class ReversingDecrypter : IEncryptionProvider
        {
            public string Encrypt(string value) => new string(value.Reverse().ToArray());
            public string Decrypt(string value) => new string(value.Reverse().ToArray());
        }

        /// <summary>
        /// Reports exactly one logged-on account, with token "tok", and no logged-off accounts. The
        /// poll test therefore expects "tok" in the posted form.
        /// </summary>
        private sealed class OneAccount : IAccountInfoProvider
        {
            public IEnumerable<AccountInfo> GetLoggedOnAccountInfos() =>
                new[] { new AccountInfo { Email = "ann@example.org", Token = "tok", IsLoggedOn = true } };
            public IEnumerable<AccountInfo> GetLoggedOffAccountInfos() => new AccountInfo[0];
        }

        [Fact]
        public void Logon_PostsTaskAndDecryptedPasswordAndReturnsToken()
        {
            using (var server = new ApiServer(Ok + "<Token>T-42</Token></Response>"))
            {
                // ReversingDecrypter reverses the password argument before it is posted, so
                // "terces" arrives as "secret".
                var token = new LogonApi(new RequestFactory(server.Uri), new ReversingDecrypter()).Logon("ann@example.org", "terces");

                Assert.Equal("T-42", token);
                var form = server.Forms.Single();
                Assert.Equal("Logon", form["Task"]);
                Assert.Equal("ann@example.org", form["Email"]);
                Assert.Equal("secret", form["Password"]);
            }
        }

        /// <summary>
        /// Against the server stand-in: the token a logon gives reads the account; a token the server doesn't know is
        /// answered NotLoggedIn, which reaches the caller as NotLoggedOnException (ClientAccounts then logs on again).
        /// </summary>
        [Fact]
        public void Logon_token_reads_the_account_and_an_unknown_token_is_not_logged_on()
        {
            // The server takes two ports. The API URL is built from the one passed second.
            int httpPort = ClientWorkspaceTests.FreePort();
            using (var server = new BelnoZoServer.Server(ClientWorkspaceTests.FreePort(), httpPort))
            {
                server.Store.AddAccount("ann@example.org", "secret", "Ann", "Lee", true);
                server.Start();
                var factory = new RequestFactory(new Uri($"http://127.0.0.1:{httpPort}/ctrller/api.php"));
                var accounts = new AccountApi(factory, Guid.NewGuid(), new Version(2, 1));

                // Logs on, then passes the returned token straight to GetAccountInfo.
                var info = accounts.GetAccountInfo(new LogonApi(factory, new ReversingDecrypter()).Logon("ann@example.org", "terces"), true);

                // The tuple lets one assertion compare all five fields.
                Assert.Equal(("ann@example.org", "Ann", "Lee", true, false), (info.Email, info.FirstName, info.LastName, info.Confirmed, info.IsTrial));
                var refused = Assert.Throws<ClientAPI.Exceptions.NotLoggedOnException>(() => accounts.GetAccountInfo("no-such-token", false));
                Assert.Equal(Status.NotLoggedIn, refused.Status);
            }
        }

        [Fact]
        public void GetPermissions_ParsesPermissionElements()
        {
            using (var server = new ApiServer(Ok + "<Permissions><Permission><Email>bo@example.org</Email><Path>docs</Path>" +
                "<Access>ReadOnly</Access><AllowInvite>true</AllowInvite><AllowFolderLink>false</AllowFolderLink>" +
                "<AllowWidget>false</AllowWidget><AllowEmail2Folder>true</AllowEmail2Folder><Status>Active</Status>" +
                "</Permission></Permissions></Response>"))
            {
                // The arguments are the token, the email and the workspace name, in that order.
                var permission = new PermissionAPi(new RequestFactory(server.Uri)).GetPermissions("tok", "bo@example.org", "ws1").Single();

                Assert.Equal(AccessType.ReadOnly, permission.AccessType);
                Assert.Equal("docs", permission.RelativePath);
                Assert.True(permission.AllowInvite && permission.AllowEmail2Folder && !permission.AllowWidget);
                var form = server.Forms.Single();
                Assert.Equal("GetPermissions", form["Task"]);
                Assert.Equal("tok", form["Token"]);
                // No path was passed, so the form has no Path field at all.
                Assert.False(form.ContainsKey("Path"));
            }
        }

        [Fact]
        public void GetPermissions_ErrorStatusThrowsApiExceptionWithThatStatus()
        {
            // The test expects the numeric status in this reply to map to
            // Status.FileserverNotFound and reach the caller on the exception.
            using (var server = new ApiServer("<Response><Status>2002</Status><Message>no such fileserver</Message></Response>"))
            {
                var ex = Assert.Throws<ClientAPI.Exceptions.ApiException>(() =>
                    new PermissionAPi(new RequestFactory(server.Uri)).GetPermissions("tok", "bo@example.org", "gone"));
                Assert.Equal(Status.FileserverNotFound, ex.Status);
            }
        }

        [Fact]
        public void Logon_MalformedReplyBecomesExceptionStatus()
        {
            // The reply has no Token element and no closing tag. The test expects an ApiException
            // carrying Status.Exception, not the XML parser's own exception.
            using (var server = new ApiServer("<Response><Status>Success</Status>"))
            {
                var ex = Assert.Throws<ApiException>(() =>
                    new LogonApi(new RequestFactory(server.Uri), new ReversingDecrypter()).Logon("ann@example.org", "x"));
                Assert.Equal(Status.Exception, ex.Status);
            }
        }

        [Fact]
        public void Poll_TurnsPipeMessagesIntoEvents()
        {
            // {0} is the pipe task name and {1} the location id. Both messages share the same
            // account and timestamp.
            const string header = "<Header><Task>{0}</Task><AccountName>ann@example.org</AccountName><Password></Password>" +
                "<LocationID>{1}</LocationID><ClientVersion>2.1.0.0</ClientVersion><CreationTstamp>2020-01-02 03:04:05</CreationTstamp></Header>";
            var location = Guid.NewGuid();
            using (var server = new ApiServer(Ok + "<Messages>" +
                "<PipeMsg>" + string.Format(header, "NewWorkspace", location) +
                "<Body><Workspace><WorkspaceName>ws7</WorkspaceName><Label>Docs</Label></Workspace></Body></PipeMsg>" +
                "<PipeMsg>" + string.Format(header, "AccountConfirmed", location) + "<Body></Body></PipeMsg>" +
                "</Messages></Response>"))
            {
                // The poller reads its address from the process-wide setting, so Initialize has to
                // run before Poll.
                Api.Initialize(server.Uri, server.Uri);
                var poller = new ApiPoller(null, 60, location, new Version(2, 1));
                poller.SetAccountsInfoProvider(new OneAccount());
                NewWorkspace created = null;
                AccountConfirmed confirmed = null;
                // Each handler keeps the payload of its event. If Poll raised nothing, the later
                // asserts fail on null.
                poller.WorkspaceCreated += (s, e) => created = e.PipeMessage;
                poller.AccountConfirmed += (s, e) => confirmed = e.PipeMessage;

                poller.Poll();

                Assert.Equal("ws7", created.WorkspaceName);
                Assert.Equal("Docs", created.WorkspaceLabel);
                Assert.Equal(location, created.LocationID);
                Assert.Equal("ann@example.org", confirmed.AccountName);
                var form = server.Forms.Single();
                Assert.Equal("Poll", form["Task"]);
                Assert.Equal("tok", form["Token"]);
                Assert.Equal(location.ToString(), form["LocationID"]);
            }
        }

        [Fact]
        public void DashboardLog_SendsEntryToTheInitializedController()
        {
            using (var server = new ApiServer(Ok + "</Response>"))
            {
                Api.Initialize(server.Uri, server.Uri);

                // The log code 17 is expected to arrive in the form as the string "17".
                new DashboardLogsApi().Log("loc-1", "Sync Failed", "Disk FULL", 17, "2.1.0", "Windows");

                var form = server.Forms.Single();
                Assert.Equal("DashboardLog", form["Task"]);
                Assert.Equal("Sync Failed", form["LogMsg"]);
                // The description and the operating system arrive lower-cased, while the message
                // keeps its case. The test pins both behaviours down.
                Assert.Equal("disk full", form["LogDescription"]);
                Assert.Equal("17", form["LogCode"]);
                Assert.Equal("windows", form["OperatingSystem"]);
            }
        }
    }
}
