/*
 * Abstract base for path factories: it stores the root given to its constructor and leaves
 * building absolute and relative paths to subclasses.
 */
namespace IO.Path
{
    public abstract class PathFactory : IPathFactory
    {
        public PathFactory(string root)
        {
            this.Root = root;
        }

        /// <summary>
        /// Subclasses may replace it later.
        /// </summary>
        public virtual string Root { get; protected set; }

        public abstract IPath CreateFromAbsolutePath(string absolutePath);
        public abstract IPath CreateFromRelativePath(string relativePath);
        public abstract IPath CreateFromRelativePath(IRelativePath relativePath);
        public abstract IRelativePath CreateRelativePath(string relativePath);
        public abstract IRelativePathFactory GetRelativePathFactory();
    }
}
