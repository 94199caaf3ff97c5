/*
 * Builds the same path types as UnixPathFactory, but the root comes with every call instead of
 * being fixed at construction, so one instance serves any root.
 */
using IO.Path;

namespace IO.filesystem.unix.Path
{
	public class UnixRootlessPathFactory : IRootlessPathFactory
	{
		/// <summary>
		/// One relative factory for each instance, returned by every GetRelativePathFactory call.
		/// </summary>
		IRelativePathFactory relativePathFactory = new UnixRelativePathFactory();
		
		public IPath CreateFromAbsolutePath (string root, string absolutePath)
		{
			return UnixPath.CreateFromAbsolutePath (root, absolutePath);
		}

		public IPath CreateFromRelativePath (string root, string relativePath)
		{
			return UnixPath.CreateFromRelativePath (root, relativePath);
		}

		/// <summary>
		/// Only relativePath.Path is read, so a null argument throws NullReferenceException.
		/// </summary>
		public IPath CreateFromRelativePath (string root, IRelativePath relativePath)
		{
			return UnixPath.CreateFromRelativePath (root, relativePath.Path);
		}

		public IRelativePath CreateRelativePath (string relativePath)
		{
			return new UnixRelativePath (relativePath);
		}

		public IRelativePathFactory GetRelativePathFactory ()
		{
			return relativePathFactory;
		}
	}
}
