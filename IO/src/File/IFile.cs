/*
 * File-system abstraction for existence and attribute lookups, implemented by DefaultFile.
 */
namespace IO.File
{
    public interface IFile
    {
        bool Exists(string path);
        System.IO.FileAttributes GetAttributes(string path);
    }
}
