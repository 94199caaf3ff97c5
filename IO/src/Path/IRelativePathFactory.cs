/*
 * Creates relative paths and gets a full path factory for a given root.
 */
namespace IO.Path
{
    public interface IRelativePathFactory
    {
        IRelativePath Create(string relativePath);

        IPathFactory GetFactory(string pRoot);
    }
}
