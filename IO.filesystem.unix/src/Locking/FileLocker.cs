using System.IO;
using IO.Filesystem;
using IO.Filesystem.Locking;
using IO.Path;

namespace IO.filesystem.unix.Locking
{
	public class FileLocker : IPathLocker
	{
		FileStream _lock;
		bool forceWrite;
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
			forceWrite = false;
			
			filesystemLocking.UnlockPath (Path);
		}

		/// <summary>
		/// Lets writes through: the hold on the file is let go while the path stays registered as locked.
		/// </summary>
		public void OpenForceWrite ()
		{
			if (_lock == null || forceWrite)
				return;
			_lock.Dispose ();
			forceWrite = true;
		}

		/// <summary>
		/// Takes the hold on the file again after OpenForceWrite.
		/// </summary>
		public void CloseForceWrite ()
		{
			if (!forceWrite)
				return;
			_lock = new FileStream (Path.Absolute, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
			forceWrite = false;
		}
		
	}
}
