/*
 * Makes UnixRelativePath values, and builds a new UnixPathFactory for every root requested, with
 * nothing cached.
 */
using IO.Path;

namespace IO.filesystem.unix.Path
{
	public class UnixRelativePathFactory : IRelativePathFactory
	{
		public IRelativePath Create (string relativePath)
		{
			return new UnixRelativePath (relativePath);
		}

		public IPathFactory GetFactory (string pRoot)
		{
			return new UnixPathFactory (pRoot);
		}
	}
}
