/*
 * Makes paths through two static builders, each of which initializes a fresh instance under a root
 * from either an absolute or a relative path. The base class reuses the absolute builder whenever
 * it needs a new instance.
 */
using IO.Path;

namespace IO.filesystem.unix.Path
{
	public class UnixPath : IO.Path.Path
	{
		public UnixPath() : base()
		{
		}
		
		public static UnixPath CreateFromAbsolutePath(string root, string absolutePath)
		{
			UnixPath result = new UnixPath();
			result.InitializeFromAbsolute(root, absolutePath);
			return result;
		}
		
		public static UnixPath CreateFromRelativePath(string root, string relativePath)
		{
			UnixPath result = new UnixPath();
			result.InitializeFromRelative(root, relativePath);
			return result;
		}
		
		protected override IPath GetNewPathInstance (string root, string absolutePath)
		{
			return CreateFromAbsolutePath(root, absolutePath);
		}

		/// <summary>
		/// Only the Relative string is passed on, so the returned value carries no root.
		/// </summary>
		public override IRelativePath ToRelativePath ()
		{
			return new UnixRelativePath (Relative);
		}
	}
}
