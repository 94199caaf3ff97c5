/*
 * Declares what local and remote replicas share: lookup by path, and batch lookup with
 * ResponseCode errors per path. It also covers child listing, signatures and deltas, adding,
 * updating and deleting, and reindexing in both blocking and Task-returning forms.
 * SyncCancellationToken can be set on the replica, alongside the ICancellableByToken contract.
 */
using IO;
using IO.Path;
using Messaging.Enum;
using Messaging.Handler;
using SyncLib.DB.Models;
using DornevioLibrsync.DornevioFile;
using SyncLib.Node;
using SyncLib.Cancellation;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Replica
{
    public interface IReplica : ICancellableByToken
    {
        string WorkspaceName { get; }
        CancellationToken SyncCancellationToken { get; set; }

        bool TryGetNode(IPath pPath, out INodeInfo node);

        /// <summary>
        /// Results come back through two out parameters: the found nodes, and a dictionary from
        /// IPath to ResponseCode.
        /// </summary>
        void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);

        void ClearEvents();
        void IndexFullArchive();
        Task IndexFullArchiveAsync();
        void ReindexPath(IPath pPath);
        Task ReindexPathAsync(IPath pPath);
        void ReindexPaths(List<IPath> pPaths);
        Task ReindexPathsAsync(List<IPath> pPaths);
        void EventHandled(DB.Models.Event @event);
        void Delete(IPath pPath, NodeType pNodeType);
        void AddDirectory(IDirectoryNode pNode);
        bool TryGetFileNode(IPath pPath, out IFileNode fileNode);
        bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode);
        void UpdateNode(INodeInfo pNode);
        BraberiaFileSignature GetFileSignature(IPath pPath);
        BraberiaFileDelta GetFileDelta(IPath pPath, BraberiaFileSignature signature);
        List<INodeInfo> GetChildNodes(IPath pPath);
        List<INodeInfo> GetChildNodes(List<IPath> pPaths);
        /// <summary>
        /// Unlike IFileSystemActions.CalculateFileHash, which returns a string, this overload
        /// returns an IFileNode for the path.
        /// </summary>
        IFileNode CalculateFileHash(IPath pPath);
    }
}
