/*
 * Runs one-time startup wiring on the calling thread. It names that thread, moves the current
 * directory to the entry assembly's folder, installs the NLog class logger, and then registers the
 * Windows implementations with the app's static managers and singletons. The steps run in a fixed
 * order: logging is set up before the factories, and the shared filesystem object is given to
 * Filesystem.Init before the monitor, lock and replica components receive it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using AccessControl.Client;
using Encryption;
using Encryption.OS.Win;
using ErrorHandling;
using IO.filesystem.Monitor;
using IO.filesystem.windows;
using IO.filesystem.windows.Locking;
using IO.filesystem.windows.Monitor;
using IO.filesystem.windows.Path;
using IO.filesystem.windows.Settings;
using IO.filesystem.windows.Watcher;
using IO.Filesystem;
using IO.Filesystem.Locking;
using IO.filesystem.Watcher;
using IO.Path;
using Logging;
using Logging.NLog;
using BelnoZo.Business;
using BelnoZo.Presentation.WPF;
using DaldeNor;
using Sync;
using SyncLib.Client.Syncing;

using BelnoZo.Presentation;
using BelnoZo.Presentation.Factory;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Providers;

namespace BelnoZo
{
    class AppConfig
    {
        public void Config()
        {
            // Application.Startup calls Config before the GUI runs, so the thread that runs Config
            // is the one named as the GUI thread.
            Thread.CurrentThread.Name = "GUI Thread";
            SetWorkingDir();
            SetStaticObjects();
            SetFactories();
        }

        /// <summary>
        /// Makes relative paths resolve against the executable's folder rather than the launch
        /// folder; when GetDirectoryName gives null or empty, the current directory stays as it
        /// was.
        /// </summary>
        private static void SetWorkingDir()
        {
            var path = Assembly.GetEntryAssembly().Location;
            Console.WriteLine("Program.cs Main: Assembly location: {0}", path);
            var dir = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Console.WriteLine(string.Format("Program.cs Main: Changing Current Working Directory To: {0}", dir));
                Directory.SetCurrentDirectory(dir);
            }
        }

        private static void SetStaticObjects()
        {
            LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());
        }

        private static void SetFactories()
        {
            Singleton<SyncManager>.Instance.Initialize(new ClientSyncList());
            Crypter.SetOSCredentialCrypter(new DataProtectionApiCrypter());
            GlobalPathFactory.SetFactories(new WindowsRootlessPathFactory(), new WindowsRelativePathFactory());
            FilesystemWatcherFactory.Set<WindowsFilesystemWatcher>();

            var unisonExe = System.IO.Path.GetFileName(new WindowsFilesystemSyncSettings().UnisonExe);
            WindowsFilesystem.Initialize(unisonExe);

            var windowsFileSystem = new WindowsFilesystem();
            LocalDiskSpaceSettings diskSpaceSettings = new LocalDiskSpaceSettings
            {
                ElapesInMinutes = 1,
                LocalDiskSpaceThresholdPercentage = 90
            };

            // The one WindowsFilesystem instance is shared by Filesystem, the disk-space monitor,
            // the lock path factory, the local replica factory and the replica manager.
            Filesystem.Init(windowsFileSystem);
            Singleton<LocalDiskSpaceMonitorManager>.Instance.Initialize(new WindowsLocalDiskSpaceMonitor(windowsFileSystem, diskSpaceSettings));
            LockManager.Instance.Initialize(new WindowsLockedPathFactory(windowsFileSystem));
            LocalReplicaFactory.FileSystem = windowsFileSystem;
            ReplicaManager.Initialize(windowsFileSystem);
            PermissionManager.Instance.Initialize(new WindowsRelativePathFactory());

            PopUpProvider.Initialize(new PopUpFactory());

            CurrentEnvironment.InitializeDomainProvider(new ActiveDirectoryDomainProvider());

            SetupErrorLogTargets();
        }

        private static void SetupErrorLogTargets()
        {
            // Each reported error's code, message and exception go to the ErrorReportManager
            // singleton; the handler is added on every call, so running Config twice reports each
            // error twice.
            ErrorReportInvoker.ErrorReported += (o, e) =>
            {
                Singleton<ErrorReportManager>.Instance.Report(e.Code, e.Message, e.Ex);
            };
        }
    }
}
