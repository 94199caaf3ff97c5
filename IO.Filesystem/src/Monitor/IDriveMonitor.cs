/*
 * Exposes a drive's filesystem and whether its free-space threshold is reached.
 */
namespace IO.filesystem.Monitor
{
    using IO.Filesystem;

    public interface IDriveMonitor
    {
        IFilesystem Filesystem
        {
            get;
        }     

        bool LocalDiskSpaceThresholdReached
        {
            get;
        }
    }
}
