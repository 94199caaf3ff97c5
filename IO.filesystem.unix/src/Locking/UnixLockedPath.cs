/*
 * Backs a lock with a PathLocker only when the lock came from another location, while every Lock
 * and Unlock still starts or stops the expiry timer and sets IsLocked.
 */
using IO.Filesystem;
using IO.Filesystem.Locking;

namespace IO.filesystem.unix.Locking
{
	public class UnixLockedPath : LockedPath
	{
		IFilesystemLocking filesystemLockings;
		
		public UnixLockedPath (IFilesystemLocking filesystemLockings, LockedPathInfo info) : base(info)
		{
			this.filesystemLockings = filesystemLockings;
		}

		public override void Lock ()
		{
			// A lock taken at the local location takes no hold on the path; only the timer and the
			// flag change.
			if (LockLocationID != LocalLocationID) {
				lockedPath = new PathLocker (filesystemLockings, Path);
				lockedPath.Lock ();
			} 
			
			StartExpiryTimer ();
			IsLocked = true;
		}

		public override void Unlock ()
		{
			if (lockedPath != null)
			    lockedPath.Unlock ();

			
			StopExpiryTimer ();
			IsLocked = false;
		}
	}
}
