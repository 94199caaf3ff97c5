/*
 * Chooses a file or directory locker for the path once, at construction, and passes every lock and
 * force-write call on to it.
 */
using System.IO;
using IO.Filesystem;
using IO.Filesystem.Locking;
using IO.Path;

namespace IO.filesystem.unix.Locking
{
	public class PathLocker : IPathLocker
	{
		IPathLocker lockedPath;

		public IPath Path { get; private set; }
		
		/// <summary>
		/// The file check runs only here, so the locker stays fixed even if the path changes kind
		/// later.
		/// </summary>
		public PathLocker (IFilesystemLocking filesystemLockings, IPath path)
		{
			Path = path;

			// Anything that is not a file gets the directory locker, whose Lock throws.
			if (PathHelper.IsFile (path.Absolute))
			{
				lockedPath = new FileLocker (path, filesystemLockings);
			}
			else
            {
                lockedPath  = new DirectoryLocker (path);
			}
		}

		public void Lock ()
		{
			if (lockedPath == null)
				return;
            
            // A file is opened for shared reading and registered; anything else throws
            // NotSupportedException.
            lockedPath.Lock ();
		}

        

		public void Unlock ()
		{
			if (lockedPath == null)
				return;
			
			lockedPath.Unlock ();
		}

		public void OpenForceWrite ()
		{
			if (lockedPath == null)
				return;

			lockedPath.OpenForceWrite ();
		}

		public void CloseForceWrite ()
		{
			if (lockedPath == null)
				return;

			lockedPath.CloseForceWrite ();
		}
	}
}
