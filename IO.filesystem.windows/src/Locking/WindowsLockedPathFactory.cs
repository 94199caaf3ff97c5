using IO.Filesystem;
using IO.Filesystem.Locking;

namespace IO.filesystem.windows.Locking
{
    public class WindowsLockedPathFactory : ILockedPathFactory
    {
        readonly IFilesystemLocking filesystemLocking;

        public WindowsLockedPathFactory(IFilesystemLocking filesystemLocking)
        {
            this.filesystemLocking = filesystemLocking;
        }

        public ILockedPath GetInstance(LockedPathInfo info)
        {
            return new WindowsLockedPath(filesystemLocking, info);
        }
    }

    /// <summary>
    /// A lock taken at another location makes the path read-only here through the filesystem (the callback filter
    /// lets only this program write); a lock taken at this location only runs the expiry timer.
    /// </summary>
    public class WindowsLockedPath : LockedPath
    {
        readonly IFilesystemLocking filesystemLocking;
        bool lockedOnDisk;

        public WindowsLockedPath(IFilesystemLocking filesystemLocking, LockedPathInfo info) : base(info)
        {
            this.filesystemLocking = filesystemLocking;
        }

        public override void Lock()
        {
            if (LockLocationID != LocalLocationID)
            {
                filesystemLocking.LockPath(Path);
                lockedOnDisk = true;
            }

            StartExpiryTimer();
            IsLocked = true;
        }

        public override void Unlock()
        {
            if (lockedOnDisk)
            {
                filesystemLocking.UnlockPath(Path);
                lockedOnDisk = false;
            }

            StopExpiryTimer();
            IsLocked = false;
        }
    }
}
