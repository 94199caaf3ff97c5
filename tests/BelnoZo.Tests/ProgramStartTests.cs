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
                ReferenceEquals(IO.Filesystem.Filesystem.Instance, BelnoZo.Business.LocalReplicaFactory.FileSystem), logs.Code));
        }

        /// <summary>
        /// BelnoZo.exe's Main in a domain of its own (the start moves the working folder and sets process-wide
        /// factories; the entry assembly it looks for is set by running it): the configuration runs, then GUIManager
        /// stops at the WPF toolkit, which Mono can't load.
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
            Directory.SetCurrentDirectory(dir);

            Assert.IsType<TypeInitializationException>(error);
            Assert.Contains("BelnoZo.Presentation.WPF.GUIManager", error.InnerException.Message);
            Assert.Equal("GUI Thread", name);
            domain.DoCallBack(ReadConfiguration);
            Assert.Equal("WindowsRootlessPathFactory WindowsFilesystem True 2001", domain.GetData("configured"));
            AppDomain.Unload(domain);
        }
    }
}
