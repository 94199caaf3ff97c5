/*
 * Describes an object that applies and lifts a lock on one path.
 */
using IO.Path;

namespace IO.Filesystem.Locking
{
    public interface IPathLocker
    {
        IPath Path { get; }

        void Lock();
        void Unlock();
        void CloseForceWrite();
        void OpenForceWrite();
    }
}
