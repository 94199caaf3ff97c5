/*
 * Relative path for macOS reusing Unix logic; paths the base derives through GetNewPathInstance
 * come back as MacRelativePath.
 */
using IO.filesystem.unix.Path;
using IO.Path;

namespace IO.filesystem.unix.mac.Path
{
	public class MacRelativePath : UnixRelativePath
	{
		public MacRelativePath(string relativePath) : base(relativePath) { }

		protected override IRelativePath GetNewPathInstance(string path)
		{
			return new MacRelativePath(path);
		}
	}
}
