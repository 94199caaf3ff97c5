/*
 * Declares the contract for a store of file and directory nodes keyed by IPath. Callers change it
 * one item or one batch at a time and query it by path. Most change methods return a bool rather
 * than a result object, so callers must check it. Lookups follow the Try pattern with an out
 * parameter. Batch updates pair each path with the node to apply through KeyValuePair<IPath,
 * node>. The type is IDisposable, so whoever creates an implementation owns disposing it.
 */
using Messaging.Enum;
using SyncLib.DB.Models;
using SyncLib.Node;
using SyncLib.Node.Validate;
using SyncLib.Logger;
using IO;
using IO.Path;
using System;
using System.Collections.Generic;

namespace SyncLib.Archive
{
    public interface IArchive : IDisposable
    {
        bool AddFile(IFileNode fileNode);
        bool UpdateFile(IPath pPath, IFileNode fileNode);
        bool RenameFile(IPath pOldPath, IPath pNewPath);
        bool RemoveFile(IPath pPath);
        bool AddFiles(IEnumerable<IFileNode> fileNodes);
        bool UpdateFiles(IEnumerable<KeyValuePair<IPath, IFileNode>> filesToUpdate);
        bool RemoveFiles(IEnumerable<IPath> pPaths);
        /// <summary>
        /// Returns a node rather than a bool, so callers must handle whatever comes back when no
        /// file matches. The argument is a whole file node rather than separate hash and size
        /// values.
        /// </summary>
        IFileNode GetFileByHashAndSize(IFileNode fileNode);
        bool AddDirectory(IDirectoryNode directoryNode);
        bool UpdateDirectory(IPath pPath, IDirectoryNode directoryNode);
        bool RenameDirectory(IPath pOldPath, IPath pNewPath);
        bool RemoveDirectory(IPath pPath);
        bool AddDirectories(IEnumerable<IDirectoryNode> directoryNodes);
        bool UpdateDirectories(IEnumerable<KeyValuePair<IPath, IDirectoryNode>> directoriesToUpdate);
        bool RemoveDirectories(IEnumerable<IPath> pPaths);
        bool AddNode(INodeInfo node);
        bool UpdateNode(INodeInfo node);
        bool UpdateNode(IPath pPath, INodeInfo node);
        bool RemoveNode(INodeInfo node);
        bool AddNodes(IEnumerable<INodeInfo> nodes);
        bool UpdateNodes(IEnumerable<INodeInfo> nodes);
        bool UpdateNodes(IEnumerable<KeyValuePair<IPath, INodeInfo>> nodes);
        bool RemoveNodes(IEnumerable<INodeInfo> nodes);
        bool TryGetNode(IPath pPath, out INodeInfo node);
        /// <summary>
        /// Each lookup comes in a plain form and a form ending in WithCasing with an identical
        /// signature, so pick the form deliberately.
        /// </summary>
        bool TryGetNodeWithCasing(IPath pPath, out INodeInfo node);
        bool TryGetFileNode(IPath pPath, out IFileNode fileNode);
        bool TryGetFileNodeWithCasing(IPath pPath, out IFileNode fileNode);
        bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode);
        bool TryGetDirectoryNodeWithCasing(IPath pPath, out IDirectoryNode directoryNode);
        IEnumerable<INodeInfo> GetDirectoryChildren(IPath pPath);
        IEnumerable<INodeInfo> GetDirectoriesChildren(List<IPath> pPaths);
        IEnumerable<INodeInfo> GetDirectoryChildrenWithPermission(IPath pPath, List<Acl> pAcls);
        IEnumerable<INodeInfo> GetDirectoriesChildrenWithPermission(List<IPath> pPaths, List<Acl> pAcls);
        bool Clear();
        bool OpenContinuousDatabaseConnection();
        bool CloseContinuousDatabaseConnection();
        /// <summary>
        /// Reports results through two out parameters instead of a return value: a list of found
        /// nodes and a ResponseCode keyed by IPath.
        /// </summary>
        void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);
        List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent);
        bool TryGetDeepestParentForPath(IPath pPath, out IDirectoryNode parentNode);
    }
}
