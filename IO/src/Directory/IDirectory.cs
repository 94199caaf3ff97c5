/*
 * Abstraction over directory existence checks, so another implementation can replace the
 * filesystem.
 */
namespace IO.Directory
{
    public interface IDirectory
    {
        bool Exists(string path);
    }
}
