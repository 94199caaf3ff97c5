/*
 * Prepares the process before the GUI starts. It moves the working directory to the entry
 * assembly's folder, names the calling thread and installs the NLog class-logger initializer. It
 * then gives the macOS implementations to the shared sync, crypto, path, watcher, filesystem,
 * disk-space, lock, replica and permission singletons. Config has to run before any code that
 * reads those singletons, since this is where they receive their implementations.
 */
using System.IO;
using System.Reflection;
using AppKit;
using SyncLib.Client.Syncing.Syncing;
using AccessControl.Client;
using Encryption;
using IO.filesystem.unix.mac.Filesystem;
using IO.filesystem.Filesystem;
using IO.Path;
using IO.filesystem.unix.Path;
using IO.filesystem.unix.mac.Watcher;
using IO.filesystem.Watcher;
using IO.filesystem.Monitor;
using IO.filesystem.unix.mac.Monitor;
using Logging;
using Logging.NLog;
using Utilities.ProtectedData;
using BelnoZo.Branding;
using BelnoZo.Business;
using BelnoZo.Business.Singletons;
using IO.filesystem.Settings;
using Utils;
using IO.filesystem.unix.Locking;
using IO.filesystem.Locking;
using SyncLib.Syncing.Syncing;
using SyncLib.Syncing;
using IO.filesystem.unix.mac.Settings;

namespace BelnoZo.macOS
{
	public class AppConfig
	{
		public AppConfig ()
		{
		}

		public void Config(){
			SetWorkingDir ();
			// Names the calling thread, so Config must be called on the thread that later runs the
			// GUI.
			System.Threading.Thread.CurrentThread.Name = "GUI Thread";
			NSApplication.CheckForEventAndDelegateMismatches = false;
			SetStaticObjects ();
			SetFactories ();
		}

		private void SetWorkingDir(){
			// Later relative paths resolve against the application folder; if the directory name
			// is null or empty, the current directory stays as it was.
			var executingPath = Path.GetDirectoryName (Assembly.GetEntryAssembly ().Location);
			if (!string.IsNullOrEmpty (executingPath)) {
				Directory.SetCurrentDirectory (executingPath);
			}
		}

		private void SetStaticObjects(){
			LogManager.ClassLoggerSetup (new NLogLogManagerClassLogInitializer ());
		}

		/// <summary>
		/// The single MacFilesystem created here is shared by the filesystem, disk-space monitor,
		/// lock manager, replica factory and replica manager.
		/// </summary>
		private void SetFactories(){

			//Sync Manager
			Singleton<SyncManager>.Instance.Initialize(new ClientSyncList());

			//Abstract Factories
			Utilities.ProtectedData.DataProtectionApiCrypter cr = new Utilities.ProtectedData.DataProtectionApiCrypter ();
			Crypter.SetOSCredentialCrypter (cr);
			// PermissionManager later gets its own separate UnixRelativePathFactory instance, not
			// this one.
			GlobalPathFactory.SetFactories (new UnixRootlessPathFactory(), new UnixRelativePathFactory());
			FilesystemWatcherFactory.Set<MacFilesystemWatcher>();
			// The brand names go on static MacFilesystem properties before the instance below is
			// constructed.
			MacFilesystem.BrandedAppName = BrandSettings.AppName;
			MacFilesystem.BrandedAppExeName = BrandSettings.AppExeName;
			MacFilesystem macFilesystem = new MacFilesystem ();
			LocalDiskSpaceSettings lds = new LocalDiskSpaceSettings {
				ElapesInMinutes = 1, 					//mins
				LocalDiskSpaceThresholdPercentage = 90 	//percentage
			};

			//Filesystem
			IO.filesystem.Filesystem.Filesystem.Init (macFilesystem);
			//DiskSpace Monitor
			Singleton<LocalDiskSpaceMonitorManager>.Instance.Initialize 
				(new MacLocalDiskSpaceMonitor (macFilesystem, lds));
			//FilesLOCK
			LockManager.Instance.Initialize (new UnixLockedPathFactory (macFilesystem));
			LocalReplicaFactory.FileSystem = macFilesystem;
			ReplicaManager.Initialize(macFilesystem
				, new MacFilesystemSyncSettings(macFilesystem));
			PermissionManager.Instance.Initialize (new UnixRelativePathFactory ());
		}
	}
}
