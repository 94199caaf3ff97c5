/*
 * Adds macOS disk space monitoring per data location: StartMonitoring resolves the path's drive
 * root, appends an entry with the threshold flag cleared and the given watcher to the base list,
 * then runs the base check at once.
 */
using IO.filesystem.Monitor;
using IO.filesystem.Watcher;
using IO.Filesystem;

namespace IO.filesystem.unix.mac.Monitor {
	public class MacLocalDiskSpaceMonitor : LocalDiskSpaceMonitor {
		public MacLocalDiskSpaceMonitor(IFilesystemInfo filesystemInfo, LocalDiskSpaceSettings settings) : base (filesystemInfo, settings) {

		}

        public override void StartMonitoring(string name, string dataPath, IFilesystemWatcher filesystemWatcher)
        {
            // Every exception is discarded; if the drive root lookup throws, no entry is added.
            try
            {
                diskMonitorObjects.Add(new DiskspaceMonitorObjects
                {
                    Name = name,
                    DataLocation = dataPath,
                    PhysicalDiskPath = filesystemInfo.GetDriveRoot(dataPath),
                    LocalDiskSpaceThresholdReached = false,
                    ReplicaWatcher = filesystemWatcher
                });

                // Check for the settings on the first run.
                base.Check();
            }
            catch {}
		}
	}
}
