/*
 * Declares the internal write operations of an index for files and directories: adding from a
 * node, updating a path with a node, renaming from an old path to a new one, and deleting by path.
 * Each operation returns a bool.
 */
using IO;
using IO.Path;

namespace SyncLib.Indexing
{
    internal interface IWritableIndex
    {
        bool AddFile(IFileNode fileNode);
        bool UpdateFile(IPath path, IFileNode fileNode);
        bool RenameFile(IPath oldPath, IPath newPath);
        bool DeleteFile(IPath path);
        bool AddDirectory(IDirectoryNode directoryNode);
        bool UpdatedDirectory(IPath path, IDirectoryNode directoryNode);
        bool RenamedDirectory(IPath oldPath, IPath newPath);
        bool DeletedDirectory(IPath path);
    }
}
