using System.IO;
using IO.filesystem.Locking;
using IO.Path;

namespace IO.filesystem.unix.Locking
{
	public class FileLocker : IPathLocker
	{
		FileStream _lock;
		IFilesystemLocking filesystemLocking;

		public IPath Path { get; private set; }
		
		
		public FileLocker (IPath path, IFilesystemLocking filesystemLocking)
		{
			Path = path;
			this.filesystemLocking = filesystemLocking;
		}

		public void Lock ()
		{
			// Holding the file open while others may only read it is the lock. The stream is
			// opened first, so a failed open leaves the path unregistered.
			_lock = new FileStream (Path.Absolute, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
			filesystemLocking.LockPath (Path);
		}

		public void Unlock ()
		{
			// Unlock may run without a prior Lock; the path is still unregistered.
			if (_lock != null)
				_lock.Dispose ();
			
			filesystemLocking.UnlockPath (Path);
		}
		
	}
}
