using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BelnoZo.Business;
using BelnoZo.Presentation;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Xunit;
using static BelnoZo.Tests.PresentationTests;

namespace BelnoZo.Tests
{
    using Settings = BelnoZo.Business.Settings;
    /// <summary>The first-run server choice (SetHostname) and the proxy settings screen.</summary>
    [Collection("Table databases")]
    public class PresentationSettingsTests : IClassFixture<BusinessHome>
    {
        public PresentationSettingsTests(BusinessHome pHome)
        {
            pHome.Use();
            TestToolkit.Install();
        }

        /// <summary>
        /// The listener is stopped before the port is read, so nothing listens on the returned port
        /// and a connection to it is refused.
        /// </summary>
        private static int ClosedPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            probe.Stop();
            return ((IPEndPoint)probe.LocalEndpoint).Port;
        }

        private static FakeForm<ISetHostname> SetHostnameScreen(out bool[] pContinued)
        {
            var screen = new FakeForm<ISetHostname>();
            // An out parameter cannot be captured by a lambda, so the callback writes through this
            // local alias of the same array.
            var continued = pContinued = new bool[1];
            // The controller is not kept in a variable; it stays reachable through the handlers it
            // attaches to the form's events.
            new SetHostnameController(GUIManager.createInvoker<ISetHostname>(screen.Form), new SetHostnameFormInfo(() => continued[0] = true, null));
            screen.Raise("load");
            return screen;
        }

        [Fact]
        public void The_server_entered_on_the_SetHostname_screen_is_checked_and_stored()
        {
            // Read before it is cleared, because this is the only address that answers.
            string host = Settings.ServerHostname; // the stand-in's address, as its operator gives it to the user
            Settings.ForceSetServerHostname(""); // a first start: no server chosen yet
            var screen = SetHostnameScreen(out bool[] continued);

            screen.Raise("SetHostnameClicked", screen.Form, new HostnameEvenArgs(host));

            WaitFor(() => screen.Called("Close"), "the screen closed once the server answered");
            Assert.Equal(host, Settings.ServerHostname);
            Assert.True(continued[0], "the start went on");
        }

        [Fact]
        public void An_unreachable_server_is_refused_and_not_stored()
        {
            string host = Settings.ServerHostname;
            var screen = SetHostnameScreen(out bool[] continued);

            // Nothing listens on this port, so the server check fails.
            screen.Raise("SetHostnameClicked", screen.Form, new HostnameEvenArgs("127.0.0.1:" + ClosedPort()));

            WaitFor(() => screen.Called("SetValidationStatus", a => (GUIValidationStatus)a[0] == GUIValidationStatus.Invalid), "the screen showed the server as invalid");
            // The earlier hostname must still be stored after the refusal.
            Assert.Equal(host, Settings.ServerHostname);
            Assert.False(screen.Called("Close") || continued[0]);
        }

        /// <summary>
        /// The stand-in named by a host only the proxy resolves, as a real server is never on loopback (which WebProxy
        /// never proxies), and trusted like the stand-in itself; put back on Dispose.
        /// </summary>
        private sealed class ServerBehindProxy : IDisposable
        {
            public readonly string Loopback = Settings.ServerHostname;
            /// <summary>
            /// Field initializers run before the constructor body, so these hold the hostname and
            /// the callback as they were before the constructor replaces them.
            /// </summary>
            private readonly RemoteCertificateValidationCallback trusted = ServicePointManager.ServerCertificateValidationCallback;

            public ServerBehindProxy()
            {
                // Only the name changes and the port is kept. The tunnel connects to loopback at
                // the port in the CONNECT line. This assumes the hostname is "host:port" with a
                // single colon.
                Settings.ForceSetServerHostname("server.belnozo.test:" + Loopback.Split(':')[1]);
                // The previous callback still decides for every other request. Requests to the new
                // name are accepted as well, since the certificate was not issued for it.
                ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => trusted(s, c, ch, e) || s is HttpWebRequest r && r.RequestUri.Host == "server.belnozo.test";
            }

            public void Dispose()
            {
                Settings.ForceSetServerHostname(Loopback);
                ServicePointManager.ServerCertificateValidationCallback = trusted;
            }
        }

        /// <summary>A small HTTP proxy on loopback: tunnels each CONNECT to that port on loopback and records the request.</summary>
        private static TcpListener TunnelProxy(List<string> pRequests)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(async () =>
            {
                // Stop makes the pending accept throw, which ends this loop. The task is never
                // awaited, so that exception goes unobserved.
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    // Each connection gets its own task, so an open tunnel does not hold up the
                    // next accept.
                    _ = Task.Run(async () =>
                    {
                        using (client)
                        using (var target = new TcpClient())
                        {
                            var stream = client.GetStream();
                            // The reader may buffer past the header. That loses nothing, because a
                            // CONNECT client sends no more until it gets the 200.
                            var reader = new StreamReader(stream);
                            string request = await reader.ReadLineAsync();
                            while (await reader.ReadLineAsync() != "") { }
                            lock (pRequests) pRequests.Add(request);
                            // For "CONNECT server.belnozo.test:1234 HTTP/1.1" the port is 1234.
                            // The host is ignored and the target is always loopback.
                            await target.ConnectAsync(IPAddress.Loopback, int.Parse(request.Split(' ')[1].Split(':')[1]));
                            var ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                            await stream.WriteAsync(ok, 0, ok.Length);
                            // This ends when either direction ends. The usings then close both
                            // sockets, which stops the other copy.
                            await Task.WhenAny(stream.CopyToAsync(target.GetStream()), target.GetStream().CopyToAsync(stream));
                        }
                    });
                }
            });
            return listener;
        }

        private static FakeForm<IProxySettings> ProxySettingsScreen(int pPort)
        {
            var screen = new FakeForm<IProxySettings>
            {
                Answer = (name, args) => name == "getSelectedProxySetting" ? GUIProxySetting.ValidProxyDefinition
                    : name == "getProxyServerAddress" ? "127.0.0.1" : name == "getProxyServerPort" ? (object)pPort : null
            };
            new ProxySettingsController(GUIManager.createInvoker<IProxySettings>(screen.Form), new ProxySettingsFormInfo());
            screen.Raise("load");
            return screen;
        }

        [Fact]
        public void A_proxy_saved_on_the_ProxySettings_screen_is_tested_and_then_used()
        {
            var requests = new List<string>();
            var proxy = TunnelProxy(requests);
            int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            using (new ServerBehindProxy())
            {
                var screen = ProxySettingsScreen(port);

                screen.Raise("okClicked");

                WaitFor(() => screen.Called("Close"), "the screen closed once the server answered through the proxy");
                // Initialized only for this lookup, so the proxy returned is the one the screen
                // saved, and then set back to null.
                Utilities.ProxyManager.initialize(new ProxyCreator()); // as the program's start does
                var used = Utilities.ProxyManager.getProxy(Settings.ControllerApiUrl, true, false);
                Utilities.ProxyManager.initialize(null);
                proxy.Stop();
                Assert.Equal(port, used?.Address.Port);
                // The lock is needed because tunnel tasks add to the list concurrently. The line
                // shows the request went through the proxy under the name only the proxy resolves.
                lock (requests) Assert.Contains("CONNECT " + Settings.ServerHostname + " HTTP/1.1", requests);
            }
        }

        [Fact]
        public void A_proxy_that_does_not_answer_is_refused_and_not_saved()
        {
            // Set first, so the final assert shows that the refused proxy was never saved.
            Settings.ProxyType = ProxyType.NoProxy;
            using (new ServerBehindProxy())
            {
                var screen = ProxySettingsScreen(ClosedPort());

                screen.Raise("okClicked");

                // A LogCode message is how the screen reports the failure.
                WaitFor(() => screen.Called("SetMessage", a => a[0] is ErrorHandling.LogCode), "the screen said the proxy does not work");
                Assert.False(screen.Called("Close"));
                Assert.Equal(ProxyType.NoProxy, Settings.ProxyType);
            }
        }
    }
}
