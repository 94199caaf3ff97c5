/*
 * Declares the archive: a disposable store of file and directory nodes addressed by IPath. Add,
 * update, rename and remove come as single-item and batch methods, and each reports its outcome as
 * a bool. Generic node methods over INodeInfo sit beside the typed file and directory methods.
 * Lookups use the TryGet pattern, and each has a WithCasing variant. The interface also declares
 * Clear, Validate, Count and a pair of methods to open and close a continuous database connection.
 */
using Messaging.Enum;
using IO;
using IO.Path;
using System;
using System.Collections.Generic;

namespace Sync.Archive
{
    public interface IArchive : IDisposable
    {
        long Count();
        bool AddFile(IFileNode fileNode);
        /// <summary>
        /// The path argument names the stored entry to update, and it is passed apart from the node
        /// that carries the new data.
        /// </summary>
        bool UpdateFile(IPath pPath, IFileNode fileNode);
        bool RenameFile(IPath pOldPath, IPath pNewPath);
        bool RemoveFile(IPath pPath);
        bool AddFiles(IEnumerable<IFileNode> fileNodes);
        bool UpdateFiles(IEnumerable<KeyValuePair<IPath, IFileNode>> filesToUpdate);
        bool RemoveFiles(IEnumerable<IPath> pPaths);
        bool AddDirectory(IDirectoryNode directoryNode);
        bool UpdateDirectory(IPath pPath, IDirectoryNode directoryNode);
        bool RenameDirectory(IPath pOldPath, IPath pNewPath);
        bool RemoveDirectory(IPath pPath);
        bool AddDirectories(IEnumerable<IDirectoryNode> directoryNodes);
        bool UpdateDirectories(IEnumerable<KeyValuePair<IPath, IDirectoryNode>> directoriesToUpdate);
        bool RemoveDirectories(IEnumerable<IPath> pPaths);

        bool AddNode(INodeInfo node);
        bool UpdateNode(INodeInfo node);
        /// <summary>
        /// This overload takes the path as its own argument, while the single-argument UpdateNode
        /// has only the node.
        /// </summary>
        bool UpdateNode(IPath pPath, INodeInfo node);
        bool RemoveNode(INodeInfo node);
        bool AddNodes(IEnumerable<INodeInfo> nodes);
        bool UpdateNodes(IEnumerable<INodeInfo> nodes);

        bool UpdateNodes(IEnumerable<KeyValuePair<IPath, INodeInfo>> nodes);

        bool RemoveNodes(IEnumerable<INodeInfo> nodes);

        bool TryGetNode(IPath pPath, out INodeInfo node);

        bool TryGetNodeWithCasing(IPath pPath, out INodeInfo node);

        bool TryGetFileNode(IPath pPath, out IFileNode fileNode);

        bool TryGetFileNodeWithCasing(IPath pPath, out IFileNode fileNode);
        bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode);
        bool TryGetDirectoryNodeWithCasing(IPath pPath, out IDirectoryNode directoryNode);

        /// <summary>
        /// Counts only the children of the given directory path, as a long, unlike Count, which
        /// takes no path.
        /// </summary>
        long GetDirectoryChildCount(IPath pPath);

        bool Clear();

        bool OpenContinuousDatabaseConnection();

        bool CloseContinuousDatabaseConnection();

        /// <summary>
        /// Reports through two out collections rather than a bool: the nodes that were found, and a
        /// ResponseCode for each path that failed.
        /// </summary>
        void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);
        /// <summary>
        /// Gets the deepest existing directory on the way to pPath, through the out parameter, and
        /// returns whether one was found.
        /// </summary>
        bool TryGetDeepestParentForPath(IPath pPath, out IDirectoryNode parentNode);
        bool Validate();
    }

}
