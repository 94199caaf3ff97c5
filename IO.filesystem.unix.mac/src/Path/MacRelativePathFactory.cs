/*
 * Creates macOS relative paths, and for a given root returns a new MacPathFactory on every
 * GetFactory call.
 */
using IO.Path;


namespace IO.filesystem.unix.mac.Path
{
	public class MacRelativePathFactory : IRelativePathFactory
    {
        public IRelativePath Create(string relativePath)
        {
            return new MacRelativePath(relativePath);
        }

        public IPathFactory GetFactory(string pRoot)
        {
           return new MacPathFactory(pRoot);
        }
    }
}
