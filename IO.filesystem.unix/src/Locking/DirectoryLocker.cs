using System;
using IO.Filesystem.Locking;
using IO.Path;

namespace IO.filesystem.unix.Locking
{
	/// <summary>
	/// Directories cannot be locked here, so both Lock and Unlock throw NotSupportedException.
	/// </summary>
	public class DirectoryLocker : IPathLocker
	{
		public IPath Path { get; private set; }
		
		public DirectoryLocker (IPath path)
		{
			Path = path;
		}

		public void Lock ()
		{
			throw new NotSupportedException ("Locking directories is not supported.");
		}

		public void Unlock ()
		{
			throw new NotSupportedException ("Locking directories is not supported.");
		}

		/// <summary>
		/// Nothing is held on a directory, so there is nothing to let go or take again.
		/// </summary>
		public void OpenForceWrite ()
		{
		}

		public void CloseForceWrite ()
		{
		}
	}
}
