using IO.Path;

namespace IO.filesystem.windows.Path
{
    /// <summary>Builds WindowsPath instances for a root given on each call (set globally by AppConfig).</summary>
    public class WindowsRootlessPathFactory : IRootlessPathFactory
    {
        /// <summary>
        /// One relative-path factory per instance, returned on every call rather than created anew.
        /// </summary>
        readonly IRelativePathFactory relativePathFactory = new WindowsRelativePathFactory();

        public IPath CreateFromAbsolutePath(string root, string absolutePath)
        {
            return WindowsPath.CreateFromAbsolutePath(root, absolutePath);
        }

        public IPath CreateFromRelativePath(string root, string relativePath)
        {
            return WindowsPath.CreateFromRelativePath(root, relativePath);
        }

        /// <summary>
        /// Only the relative path's string is passed on; WindowsPath rebuilds from that.
        /// </summary>
        public IPath CreateFromRelativePath(string root, IRelativePath relativePath)
        {
            return WindowsPath.CreateFromRelativePath(root, relativePath.Path);
        }

        public IRelativePath CreateRelativePath(string relativePath)
        {
            return new WindowsRelativePath(relativePath);
        }

        public IRelativePathFactory GetRelativePathFactory()
        {
            return relativePathFactory;
        }
    }

    /// <summary>Builds WindowsRelativePath instances, and a path factory for each root asked for.</summary>
    public class WindowsRelativePathFactory : IRelativePathFactory
    {
        public IRelativePath Create(string relativePath)
        {
            return new WindowsRelativePath(relativePath);
        }

        /// <summary>
        /// A new factory on every call; nothing is cached per root, so two calls with the same root
        /// return distinct objects.
        /// </summary>
        public IPathFactory GetFactory(string pRoot)
        {
            return new WindowsPathFactory(pRoot);
        }
    }

    /// <summary>Builds WindowsPath instances under the root given to the constructor.</summary>
    public class WindowsPathFactory : PathFactory
    {
        /// <summary>
        /// The rootless helper holds no root. This class only binds Root and passes it on every
        /// call.
        /// </summary>
        readonly IRootlessPathFactory rootless = new WindowsRootlessPathFactory();

        /// <summary>
        /// The root is kept by PathFactory and read back as Root in each create call.
        /// </summary>
        public WindowsPathFactory(string root) : base(root)
        {
        }

        public override IPath CreateFromAbsolutePath(string absolutePath)
        {
            return rootless.CreateFromAbsolutePath(Root, absolutePath);
        }

        public override IPath CreateFromRelativePath(string relativePath)
        {
            return rootless.CreateFromRelativePath(Root, relativePath);
        }

        public override IPath CreateFromRelativePath(IRelativePath relativePath)
        {
            return rootless.CreateFromRelativePath(Root, relativePath);
        }

        public override IRelativePath CreateRelativePath(string relativePath)
        {
            return rootless.CreateRelativePath(relativePath);
        }

        public override IRelativePathFactory GetRelativePathFactory()
        {
            return rootless.GetRelativePathFactory();
        }
    }
}
