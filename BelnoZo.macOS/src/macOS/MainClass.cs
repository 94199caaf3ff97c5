/*
 * Starts the macOS client: Main creates an Application, whose Startup prints the current
 * directory, runs AppConfig.Config and then hands control to GUIManager.run. Config moves the
 * working directory to the entry assembly's folder, names the thread, sets up class logging, and
 * then registers the platform implementations used by shared singletons and static factories.
 * These cover sync, credentials, paths, watching, the filesystem, disk space, locks, replicas,
 * permissions, pop-ups and the domain provider. All of this runs before the GUI starts, and a
 * final handler forwards reported errors to the error report manager.
 */
using System;
using System.IO;
using AppKit;
using ErrorHandling;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Presentation;
using IO.filesystem.unix.mac.Watcher;
using BelnoZo.Providers;
using IO.filesystem.unix.mac.Monitor;
using AccessControl.Client;
using Sync;
using SyncLib.Client.Syncing;
using Logging;
using IO.filesystem.unix.mac.Path;
using IO.filesystem.Watcher;
using IO.filesystem.Monitor;
using IO.filesystem.unix.Locking;
using Logging.NLog;
using Encryption;
using Utilities.ProtectedData;
using IO.filesystem.unix.mac.Filesystem;

namespace BelnoZo.macOS
{
    static class MainClass
    {
        /// <summary>
        /// Static, so the Application instance stays referenced for the whole process.
        /// </summary>
        static Application App;

        static void Main(string[] args)
        {
            App = new Application();
            App.Startup();
        }
    }

    public class AppConfig
    {
        public AppConfig()
        {
        }

        public void Config()
        {
            SetWorkingDir();


            // Config runs on Main's thread, so this names the thread the GUI is later run on.
            System.Threading.Thread.CurrentThread.Name = "GUI Thread";

            // Turns off the Xamarin.Mac check that throws when both C# events and a delegate are
            // assigned on the same object.
            NSApplication.CheckForEventAndDelegateMismatches = false;

            SetStaticObjects();
            SetFactories();
        }

        private void SetWorkingDir()
        {
            string executablePath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            // When no directory can be derived from the entry assembly's location, the current
            // directory is left unchanged.
            if (!String.IsNullOrEmpty(executablePath))
                Directory.SetCurrentDirectory(executablePath);
        }

        private void SetStaticObjects()
        {
            LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
        }

        private void SetFactories()
        {
            Singleton<SyncManager>.Instance.Initialize(new ClientSyncList());

            Crypter.SetOSCredentialCrypter(new DataProtectionApiCrypter());

            IO.Path.GlobalPathFactory.SetFactories(new MacRootlessPathFactory(), new MacRelativePathFactory());
            FilesystemWatcherFactory.Set<MacFilesystemWatcher>();
            MacFilesystem.BrandedAppName = BelnoZo.Branding.BrandSettings.AppName;
            MacFilesystem.BrandedAppExeName = BelnoZo.Branding.BrandSettings.AppExeName;
            // One filesystem instance is shared by the filesystem init, disk monitor, lock
            // factory, replica factory and replica manager below.
            var filesystem = new MacFilesystem();
            // The monitor gets 1 for the elapsed-minutes setting and 90 for the disk space
            // threshold percentage.
            var diskSpaceSettings = new LocalDiskSpaceSettings { ElapesInMinutes = 1, LocalDiskSpaceThresholdPercentage = 90 };
            IO.Filesystem.Filesystem.Init(filesystem);
            Singleton<LocalDiskSpaceMonitorManager>.Instance.Initialize(new MacLocalDiskSpaceMonitor(filesystem, diskSpaceSettings));
            LockManager.Instance.Initialize(new UnixLockedPathFactory(filesystem));
            LocalReplicaFactory.FileSystem = filesystem;
            ReplicaManager.Initialize(filesystem);

            // Permissions
            PermissionManager.Instance.Initialize(new MacRelativePathFactory());

            // Pop ups
            BelnoZo.Presentation.Factory.PopUpProvider.Initialize(new BelnoZo.Presentation.macOS.PopUpFactory());

            CurrentEnvironment.InitializeDomainProvider(new ActiveDirectoryDomainProvider());

            SetupErrorLogTargets();
        }

        private static void SetupErrorLogTargets()
        {
            // The lambda passes each report's code, message and exception to the
            // ErrorReportManager singleton.
            ErrorReportInvoker.ErrorReported += (o, e) => Singleton<ErrorReportManager>.Instance.Report(e.Code, e.Message, e.Ex);
        }

    }

    public class Application
    {
        public Application()
        {
        }

        public void Startup()
        {
            Console.WriteLine("Program constructor!");
            // This prints before Config changes the working directory, so it shows the directory
            // the process was launched with.
            Console.WriteLine("Current Directory was: {0}", Directory.GetCurrentDirectory());

            AppConfig cfg = new AppConfig();
            cfg.Config();
            GUIManager.run();
        }
    }
}
