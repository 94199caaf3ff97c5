using System;
using System.IO;
using System.Threading;
using ClientAPI.DashboardLog;
using DaldeNor;
using ErrorHandling;
using Xunit;

namespace BelnoZo.Tests
{
    public class ProgramStartTests
    {
        private sealed class DashboardLogs : IDashboardLogsApi
        {
            public int Code;
            public void Log(string locationID, string message, string description, int code, string version, string operatingSystem) => Code = code;
        }

        private sealed class Failing : ErrorReportInvoker
        {
            public void Fail(int code) => ReportError(this, new ErrorReportEventArgs(code, "failed", null));
        }

        // Runs in the program's domain after its start: what the configuration set.
        private static void ReadConfiguration()
        {
            var logs = new DashboardLogs();
            Singleton<ErrorReportManager>.Instance.Initialize(logs);
            new Failing().Fail(2001); // errors the thread switchers report reach the error report manager
            AppDomain.CurrentDomain.SetData("configured", string.Join(" ",
                IO.Path.GlobalPathFactory.GetRootless().GetType().Name, IO.Filesystem.Filesystem.Instance.GetType().Name,
                ReferenceEquals(IO.Filesystem.Filesystem.Instance, BelnoZo.Business.LocalReplicaFactory.FileSystem), logs.Code,
                BelnoZo.Business.Settings.ServerHostname));
        }

        // Utilities' plug-in loader loads its OS wrappers on Windows and macOS only: here the program's domain gets the
        // Windows credential crypter (DPAPI, which Mono provides) as the loader would load it on Windows.
        private static void LoadWindowsCrypter() =>
            typeof(Utils.UtilitiesAbstractFactory<Utilities.IOSCredentialCrypter>).GetField("_objConcreteFactory",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Utilities.Windows.OSCredentialCrypter());

        // After the start, in the program's domain: the first-run steps the GUI takes, AppController's pointing the tables
        // at the databases the settings make on a first start, and the SetHostname screen's storing the server it checked.
        private static void ChooseServer()
        {
            Utilities.Table.RoamingDatabaseLocation = BelnoZo.Business.Settings.RoamingDatabasePath;
            Utilities.Table.LocalDatabaseLocation = BelnoZo.Business.Settings.LocalDatabasePath;
            BelnoZo.Business.Settings.ForceSetServerHostname("127.0.0.1:8443");
        }

        /// <summary>
        /// BelnoZo.exe's Main in a domain of its own (the start moves the working folder and sets process-wide
        /// factories; the entry assembly it looks for is set by running it): the configuration runs, then GUIManager
        /// stops at the WPF toolkit, which Mono can't load. A server chosen as on the first-run screen is then stored, in the
        /// databases a first start makes (application data in a folder of its own).
        /// </summary>
        [Fact]
        public void Main_configures_the_program_before_the_toolkit()
        {
            string exe = typeof(AppConfig).Assembly.Location, dir = Directory.GetCurrentDirectory(), name = null;
            var domain = AppDomain.CreateDomain("BelnoZo", null, new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(exe),
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            });
            string home = Path.Combine(Path.GetTempPath(), "belnozo-start-" + Guid.NewGuid().ToString("N"));
            var variables = new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
            var saved = Array.ConvertAll(variables, Environment.GetEnvironmentVariable);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            domain.DoCallBack(LoadWindowsCrypter);
            Exception error = null;
            // On a thread of its own: the start names its thread, which can be named once.
            var main = new Thread(() =>
            {
                try { domain.ExecuteAssembly(exe, new string[0]); }
                catch (Exception e) { error = e; }
                name = Thread.CurrentThread.Name;
            });
            main.Start();
            main.Join();
            domain.DoCallBack(ChooseServer);
            Directory.SetCurrentDirectory(dir);
            for (int i = 0; i < variables.Length; i++)
                Environment.SetEnvironmentVariable(variables[i], saved[i]);

            Assert.IsType<TypeInitializationException>(error);
            Assert.Contains("BelnoZo.Presentation.WPF.GUIManager", error.InnerException.Message);
            Assert.Equal("GUI Thread", name);
            domain.DoCallBack(ReadConfiguration);
            Assert.Equal("WindowsRootlessPathFactory WindowsFilesystem True 2001 127.0.0.1:8443", domain.GetData("configured"));
            AppDomain.Unload(domain);
        }
    }
}
