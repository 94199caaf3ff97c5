/*
 * A mutable record for one monitored name: its physical disk path, data location, replica watcher
 * and the last threshold result the disk-space monitor stored for it.
 */
namespace IO.filesystem.Monitor
{
    using IO.Filesystem;
    using IO.filesystem.Watcher;

    public class DiskspaceMonitorObjects
    {
        public string Name { get; set; }
        public string PhysicalDiskPath { get; set; }
        public string DataLocation { get; set; }
        public IFilesystem Filesystem { get; }        
        public IFilesystemWatcher ReplicaWatcher { get; set; }
        public bool LocalDiskSpaceThresholdReached { get; set; }

        public DiskspaceMonitorObjects()
        {

        }

    }
}
