/*
 * Specializes the Unix path for macOS: static factories build and initialize a MacPath from a root
 * plus an absolute or relative string, and derived paths stay Mac types.
 */
using UnixPath = IO.filesystem.unix.Path.UnixPath;
using IO.Path;
using Mono.Unix;

namespace IO.filesystem.unix.mac.Path
{
	public class MacPath : UnixPath
	{

		/// <summary>
		/// Hides the base factory with new so callers get a MacPath; calls made through the base
		/// type still reach the base method.
		/// </summary>
		public new static MacPath CreateFromAbsolutePath(string root, string absolutePath)
		{
			MacPath path = new MacPath();
			path.InitializeFromAbsolute(root, absolutePath);
			return path;
		}

		public new static MacPath CreateFromRelativePath(string root, string relativePath)
		{
			MacPath path = new MacPath();
			path.InitializeFromRelative(root, relativePath);
			return path;
		}

        public override IRelativePath ToRelativePath()
		{
			return new MacRelativePath(Relative);
		}

		protected override IPath GetNewPathInstance(string root, string absolutePath)
		{
			return MacPath.CreateFromAbsolutePath(root, absolutePath);
		}

        public override bool IsSpecialPath()
        {
            // Symbolic-link info describes the entry itself, so a link counts as special rather
            // than its target; a missing entry returns false.
            var fileInfo = new UnixSymbolicLinkInfo(Absolute);

            if(!fileInfo.Exists)
            {
                return false;
            }

            switch(fileInfo.FileType)
            {
                case FileTypes.Socket:
                case FileTypes.BlockDevice:
                case FileTypes.CharacterDevice:
                case FileTypes.Fifo:
                case FileTypes.SymbolicLink:
                    return true;
                default:
                    return false;
            }
        }
    }
}
