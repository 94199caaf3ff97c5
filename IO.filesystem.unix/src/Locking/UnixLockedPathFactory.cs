/*
 * Builds every locked path as a UnixLockedPath from its LockedPathInfo, giving each one the
 * IFilesystemLocking passed to this factory at construction.
 */
using IO.Filesystem;
using IO.Filesystem.Locking;

namespace IO.filesystem.unix.Locking
{
	public class UnixLockedPathFactory : ILockedPathFactory
	{
		IFilesystemLocking filesystemLocking;
		
		public UnixLockedPathFactory (IFilesystemLocking filesystemLocking)
		{
			this.filesystemLocking = filesystemLocking;
		}

		public ILockedPath GetInstance (LockedPathInfo info)
		{
			return new UnixLockedPath (filesystemLocking, info);
		}
	}
}
