/*
 * Creates paths bound to one root from absolute or relative input, and exposes the matching
 * relative-path factory.
 */
namespace IO.Path
{
    public interface IPathFactory
    {
        string Root { get; }

        IPath CreateFromAbsolutePath(string absolutePath);
        IPath CreateFromRelativePath(string relativePath);
        IPath CreateFromRelativePath(IRelativePath relativePath);
        IRelativePath CreateRelativePath(string relativePath);
        IRelativePathFactory GetRelativePathFactory();
    }
}
