/*
 * A relative path whose base class gets new instances of the same type through GetNewPathInstance.
 */
using System;
using IO.Path;

namespace IO.filesystem.unix.Path
{
	public class UnixRelativePath : RelativePath
	{
		protected override IRelativePath GetNewPathInstance (string path)
		{
			return new UnixRelativePath (path);
		}

		public UnixRelativePath (String relativePath)
		{
			Initialize (relativePath);
		}
	}
}
