// Stand-in for the BelnoZo servers (account/storage API and sync server), which no registry serves, as one program
// on 127.0.0.1: https + wss on the given port (API at /ctrller/api.php and /storage/api.php, the sync server at
// /api/storage/SyncServer, the client version offered at /api/controller/Client/Version/.., uploaded log archives
// at /log/..), and optionally the same API over plain http on a second port.
//   mono BelnoZoServer.exe <port> [--http-port N] [--data DIR] [--account email:password]... [--setting Name=Value]... [--client-version X] [--stolen EMAIL]...
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Web;
using Logging.NLog;
using Messaging;
using WebSocketSharp.Server;

namespace BelnoZoServer
{
    public class Server : IDisposable
    {
        public const string SyncPath = "/api/storage/SyncServer";
        public readonly Store Store = new Store();
        private readonly HttpServer secure, plain;
        private readonly ApiService api;

        /// <summary>folder (may be null) keeps the certificate between starts.</summary>
        public Server(int port, int httpPort = 0, string folder = null)
        {
            Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
            new MessageProvider().Load(new List<AssemblyName> { typeof(Sync.Messaging.Messages.Request.Auth).Assembly.GetName() });
            secure = new HttpServer(IPAddress.Loopback, port, true);
            secure.SslConfiguration.ServerCertificate = Certificate.Load(folder);
            secure.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            var sync = new SyncService(Store);
            secure.AddWebSocketService(SyncPath, () => new SyncSocket(sync));
            api = new ApiService(Store, () => secure.IsListening);
            Wire(secure);
            if (httpPort != 0)
                Wire(plain = new HttpServer(IPAddress.Loopback, httpPort, false));
        }

        public void Start()
        {
            secure.Start();
            plain?.Start();
        }

        public void Dispose()
        {
            plain?.Stop();
            secure.Stop();
        }

        private void Wire(HttpServer http)
        {
            http.OnPost += (s, e) => Serve(e);
            http.OnGet += (s, e) => Serve(e);
        }

        private void Serve(HttpRequestEventArgs e)
        {
            var request = e.Request;
            var path = request.Url.AbsolutePath;
            var form = HttpUtility.ParseQueryString(request.Url.Query);
            if (path.StartsWith("/log/") && request.HttpMethod == "POST") // a client's log archive, posted as a multipart file
            {
                byte[] body;
                using (var copy = new MemoryStream()) { request.InputStream.CopyTo(copy); body = copy.ToArray(); }
                var boundary = Encoding.ASCII.GetBytes("\r\n--" + request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9).Trim('"'));
                int start = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4, end = Find(body, boundary, start);
                lock (Store.Gate)
                    Store.LogArchives.Add((form["LocationID"], body.Skip(start).Take(end - start).ToArray()));
                e.Response.Close();
                return;
            }
            var version = path.StartsWith("/api/controller/Client/Version/");
            if (path.StartsWith("/api/controller/Client/Settings/"))
                form["Task"] = "GetClientSettings";
            else if (!version && path != "/ctrller/api.php" && path != "/storage/api.php")
            {
                e.Response.StatusCode = 404;
                e.Response.Close();
                return;
            }
            if (request.HasEntityBody)
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            var bytes = Encoding.UTF8.GetBytes(version ? api.ClientVersion() : api.Handle(path, form, request.Url.GetLeftPart(UriPartial.Authority)));
            e.Response.ContentType = version ? "application/json; charset=utf-8" : "text/xml; charset=utf-8";
            e.Response.ContentLength64 = bytes.Length;
            e.Response.OutputStream.Write(bytes, 0, bytes.Length);
            e.Response.Close();
        }

        private static int Find(byte[] data, byte[] part, int from)
        {
            for (var i = from; i <= data.Length - part.Length; i++)
            {
                var j = 0;
                while (j < part.Length && data[i + j] == part[j]) j++;
                if (j == part.Length) return i;
            }
            return data.Length;
        }

        public static int Main(string[] args)
        {
            if (args.Length == 0 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: BelnoZoServer.exe <port> [--http-port N] [--data DIR] [--account email:password]... [--setting Name=Value]... [--client-version X] [--stolen EMAIL]...");
                return 2;
            }
            int httpPort = 0;
            string folder = null;
            var accounts = new List<string[]>();
            var settings = new NameValueCollection();
            string clientVersion = "";
            var stolen = new List<string>();
            for (var i = 1; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--http-port": httpPort = int.Parse(value); break;
                    case "--data": folder = value; break;
                    case "--account": accounts.Add(value.Split(new[] { ':' }, 2)); break;
                    case "--setting": settings.Add(value.Split('=')[0], value.Substring(value.IndexOf('=') + 1)); break;
                    case "--client-version": clientVersion = value; break;
                    case "--stolen": stolen.Add(value); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            var server = new Server(port, httpPort, folder);
            foreach (var account in accounts)
                server.Store.AddAccount(account[0], account[1], "", "", true);
            foreach (string name in settings)
                server.Store.Settings[name] = settings[name];
            // As the service's dashboard sets them: the client release offered, and accounts whose computers were reported stolen.
            server.Store.AvailableVersion = clientVersion;
            server.Store.StolenAccounts.UnionWith(stolen);
            server.Start();
            Console.WriteLine($"BelnoZo stand-in: https://127.0.0.1:{port}/ctrller/api.php, wss://127.0.0.1:{port}{SyncPath}"
                + (httpPort != 0 ? $", http://127.0.0.1:{httpPort}/ctrller/api.php" : ""));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
