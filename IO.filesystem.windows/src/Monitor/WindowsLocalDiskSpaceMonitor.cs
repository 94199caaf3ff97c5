/*
 * Registers a data location with the inherited disk-space monitor on Windows and then runs an
 * immediate check. StartMonitoring builds a DriveInfo for the path, adds a DiskspaceMonitorObjects
 * entry with the path's drive root and watcher to the base class's diskMonitorObjects, and then
 * calls base.Check(). Any exception raised along the way is discarded.
 */
using IO.Filesystem;
using IO.filesystem.Monitor;
using IO.filesystem.Watcher;

namespace IO.filesystem.windows.Monitor
{
    public class WindowsLocalDiskSpaceMonitor : LocalDiskSpaceMonitor
    {
        public WindowsLocalDiskSpaceMonitor(IFilesystemInfo filesystemInfo, LocalDiskSpaceSettings settings)
            : base(filesystemInfo, settings)
        {
        }

        public override void StartMonitoring(string name, string dataPath, IFilesystemWatcher filesystemWatcher)
        {
            try
            {
                // The DriveInfo constructor throws for a path it cannot map to a drive, and that
                // throw skips both the Add and the Check.
                System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(dataPath);
                if (driveInfo != null)
                {
                    var diskMonitorObject = new DiskspaceMonitorObjects
                    {
                        Name = name,
                        DataLocation = dataPath,
                        PhysicalDiskPath = filesystemInfo.GetDriveRoot(dataPath),
                        LocalDiskSpaceThresholdReached = false,
                        ReplicaWatcher = filesystemWatcher,
                    };

                    diskMonitorObjects.Add(diskMonitorObject);
                }

                base.Check();
            }
            catch { }
        }
    }
}
