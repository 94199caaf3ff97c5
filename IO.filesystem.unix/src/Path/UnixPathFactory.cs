/*
 * Creates UnixPath values under the root given at construction, which is read back as Root and
 * passed to every builder call. Relative paths are built directly as UnixRelativePath.
 */
using System;
using IO.Path;

namespace IO.filesystem.unix.Path
{
	public class UnixPathFactory : IO.Path.PathFactory
	{
		/// <summary>
		/// Created once for each factory and returned by every GetRelativePathFactory call.
		/// </summary>
		IRelativePathFactory relativePathFactory = new UnixRelativePathFactory();
		
		public UnixPathFactory(String root) : base(root)
		{ }

		public override IPath CreateFromAbsolutePath (string absolutePath)
		{
			return UnixPath.CreateFromAbsolutePath (Root, absolutePath);
		}

		public override IPath CreateFromRelativePath (string relativePath)
		{
			return UnixPath.CreateFromRelativePath (Root, relativePath);
		}

		/// <summary>
		/// Only the Path string of the argument is used, so a null argument throws
		/// NullReferenceException.
		/// </summary>
		public override IPath CreateFromRelativePath (IRelativePath relativePath)
		{
			return UnixPath.CreateFromRelativePath (Root, relativePath.Path);
		}

		public override IRelativePath CreateRelativePath (string relativePath)
		{
			return new UnixRelativePath (relativePath);
		}

		public override IRelativePathFactory GetRelativePathFactory ()
		{
			return relativePathFactory;
		}
	}
}
