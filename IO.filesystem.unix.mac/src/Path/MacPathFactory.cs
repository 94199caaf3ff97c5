/*
 * Builds macOS paths two ways: MacRootlessPathFactory takes the root on every call, while
 * MacPathFactory keeps one root from its constructor; both delegate to MacPath's static factories
 * and MacRelativePath.
 */
using IO.Path;
using Mono.Unix;

namespace IO.filesystem.unix.mac.Path
{
    public class MacRootlessPathFactory : IRootlessPathFactory
    {
        /// <summary>
        /// One relative-path factory per instance, made at construction and returned as the same
        /// object each time.
        /// </summary>
        IRelativePathFactory relativePathFactory = new MacRelativePathFactory();

        public IPath CreateFromAbsolutePath(string root, string absolutePath)
		{
			return MacPath.CreateFromAbsolutePath(root, absolutePath);
		}
		
		public IPath CreateFromRelativePath(string root, string relativePath)
		{
			return MacPath.CreateFromRelativePath(root, relativePath);
		}

        /// <summary>
        /// Only the Path string of the relative path is used, so a null argument throws
        /// NullReferenceException.
        /// </summary>
        public IPath CreateFromRelativePath(string root, IRelativePath relativePath)
		{
			return MacPath.CreateFromRelativePath(root, relativePath.Path);
		}

		public IRelativePath CreateRelativePath(string relativePath)
		{
			return new MacRelativePath(relativePath);
		}
        
        public IRelativePathFactory GetRelativePathFactory()
        {
            return relativePathFactory;
        }
    }
    public class MacPathFactory : PathFactory
	{
        IRelativePathFactory relativePathFactory = new MacRelativePathFactory();

		/// <summary>
		/// The root is handed to the base class and read back through Root by each create method.
		/// </summary>
		public MacPathFactory(string root) : base(root)
		{

		}

		public override IPath CreateFromAbsolutePath(string absolutePath)
		{
			return MacPath.CreateFromAbsolutePath(Root, absolutePath);
		}
		
		public override IPath CreateFromRelativePath(string relativePath)
		{
			return MacPath.CreateFromRelativePath(Root, relativePath);
		}

		public override IPath CreateFromRelativePath(IRelativePath relativePath)
		{
			return MacPath.CreateFromRelativePath(Root, relativePath.Path);
		}

		public override IRelativePath CreateRelativePath(string relativePath)
		{
			return new MacRelativePath(relativePath);
		}

        public override IRelativePathFactory GetRelativePathFactory()
        {
            return relativePathFactory;
        }
    }
}
