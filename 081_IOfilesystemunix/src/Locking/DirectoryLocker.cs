using System;
using IO.filesystem.Locking;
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
	}
}
