using System;

namespace IO.filesystem
{
    /// <summary>
    /// Node-level file and directory changes, addressed by path relative to the sync root; each
    /// returns true on success.
    /// </summary>
    public interface IFileSystemActions
    {
        /**
         * add a File Node
         */
        Boolean AddFile(IFileNode fileNode);
        /**
         * update a File Node
         */
        Boolean UpdateFile(String relativePath, IFileNode fileNode);
        /**
         * update File Properties (e.g. last modification date)
         * via timestamps
         */
        Boolean UpdateFileProperties(String relativePath, IFileNode fileNode);
        /**
         * remove a File Node
         */
        Boolean RemoveFile(String relativePath, String newName);
        /**
         * remove a File Node
         */
        Boolean RemoveFile(String relativePath);
        /**
         * add a Directory Node
         */
        Boolean AddDirectory(IDirectoryNode directoryNode);
        /**
         * update a Directory Node
         */
        Boolean UpdateDirectory(String relativePath, IDirectoryNode directoryNode);
        /**
         * update Directory Properties (e.g. last modification date)
         * via timestamps
         */
        Boolean UpdateDirectoryProperties(String relativePath,
           IDirectoryNode directoryNode);
        /**
         * remove a Directory Node
         */
        Boolean RemoveDirectory(String relativePath, String newName);
        /**
         * remove a Directory Node
         */
        Boolean RemoveDirectory(String relativePath);
        /**
         * calculate and set the hash code value of a given
         * file, specified by the relative path.
         */
        Boolean CalculateHash(String relativePath);

        /// <summary>
        /// Checks whether a file or directory exists at the relative path.
        /// </summary>
        Boolean NodeExists(String relativePath);
    }
}
