/*
 * Like IPathFactory but not bound to a root: each method that builds a full path takes the root as
 * an argument.
 */
namespace IO.Path
{
    public interface IRootlessPathFactory
    {
        IPath CreateFromAbsolutePath(string root, string absolutePath);
        IPath CreateFromRelativePath(string root, string relativePath);
        IPath CreateFromRelativePath(string root, IRelativePath relativePath);
        IRelativePath CreateRelativePath(string relativePath);
        IRelativePathFactory GetRelativePathFactory();
    }
}
