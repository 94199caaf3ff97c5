/*
 * Exposes the writable index operations by forwarding each file and directory call straight to the
 * client archive and returning its boolean result unchanged. It adds no checks or state of its
 * own, so the archive decides what counts as success and what happens on a missing or duplicate
 * path.
 */
using IO;
using IO.Path;
using SyncLib.Archive;

namespace SyncLib.Indexing
{
    internal class WritableIndexComponent : IWritableIndex
    {
        private IClientArchive archive;

        public WritableIndexComponent(IClientArchive archive)
        {
            this.archive = archive;
        }

        #region Files

        public bool AddFile(IFileNode fileNode)
        {
            return archive.AddFile(fileNode);
        }

        public bool UpdateFile(IPath path, IFileNode fileNode)
        {
            return archive.UpdateFile(path, fileNode);
        }

        public bool RenameFile(IPath oldPath, IPath newPath)
        {
            return archive.RenameFile(oldPath, newPath);
        }

        /// <summary>
        /// Delete maps to the archive's RemoveFile; the method names differ between the two
        /// interfaces.
        /// </summary>
        public bool DeleteFile(IPath pPath)
        {
            return archive.RemoveFile(pPath);
        }

        #endregion Files

        #region Directories

        public bool AddDirectory(IDirectoryNode directoryNode)
        {
            return archive.AddDirectory(directoryNode);
        }

        /// <summary>
        /// The past-tense directory names here map to the archive's UpdateDirectory,
        /// RenameDirectory and RemoveDirectory.
        /// </summary>
        public bool UpdatedDirectory(IPath pPath, IDirectoryNode directoryNode)
        {
            return archive.UpdateDirectory(pPath, directoryNode);
        }

        public bool RenamedDirectory(IPath oldPath, IPath newPath)
        {
            return archive.RenameDirectory(oldPath, newPath);
        }

        public bool DeletedDirectory(IPath pPath)
        {
            return archive.RemoveDirectory(pPath);
        }

        #endregion Directories

    }
}
