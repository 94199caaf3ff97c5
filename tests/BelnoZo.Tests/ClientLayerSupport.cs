using System;
using System.IO;
using IO.Path;
using Xunit;

namespace System.Runtime.CompilerServices
{
    // Declared for net48, which lacks it; the compiler then emits a module initializer.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace BelnoZo.Tests
{
    // The client layer opens roaming.db (ApplicationData) and local.db (LocalApplicationData) by
    // itself; under Mono these follow XDG_CONFIG_HOME / XDG_DATA_HOME, pointed here at a scratch folder.
    [CollectionDefinition("ClientDatabases")]
    public class ClientDatabasesCollection { }

    public static class ClientHome
    {
        private static readonly object sync = new object();
        private static bool started;
        private static string root;

        // Set when the test assembly loads, before any test runs, so no test sees the folders move.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void PointAppDataAtScratch()
        {
            root = Path.Combine(Path.GetTempPath(), "client-home-" + Guid.NewGuid().ToString("N"));
            PointAppDataAt(root);
            // Class loggers too: a class whose static logger is made before the setup keeps a null one, whichever
            // test touches it first.
            Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());
        }

        /// <summary>The application data folders at a home of their own (a business fixture's program home).</summary>
        public static void PointAppDataAt(string home)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
        }

        public static void Use()
        {
            PointAppDataAt(root); // back from a business fixture's home
            lock (sync)
            {
                if (started) return;
                started = true;
                // As the program's start does: class loggers first, then the OS credential crypter.
                Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());
                Encryption.Crypter.SetOSCredentialCrypter(new Encryption.OS.Win.DataProtectionApiCrypter());
            }
        }
    }

    // The account server for one reply on 127.0.0.1: answers every form POST with it, keeping the last form.
    public sealed class LoopbackApi : IDisposable
    {
        private readonly System.Net.HttpListener listener = new System.Net.HttpListener();
        public readonly Uri Uri;
        public string LastForm;

        public LoopbackApi(string reply)
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Uri = new Uri($"http://127.0.0.1:{port}/ctrller/api.php");
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        LastForm = Uri.UnescapeDataString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        var bytes = System.Text.Encoding.UTF8.GetBytes(reply);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();
    }
}
