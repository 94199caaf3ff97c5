/*
 * Contract shared by local and remote replicas: a workspace name, lookups by path, listing
 * children, a check on whether a file transfer may resume, and batch hashing. Cancellation comes
 * through ICancellableByToken and a settable SyncCancellationToken.
 */
using IO;
using IO.Path;
using SyncLib.DB.Models;
using DaldeNor;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Messaging.Enum;

namespace Sync.Replica
{
    public interface IReplica : ICancellableByToken
    {
        string WorkspaceName { get; }
        CancellationToken SyncCancellationToken { get; set; }

        bool TryGetNode(IPath pPath, out INodeInfo node);
        /// <summary>
        /// Reports found nodes and per-path error codes through out collections instead of a return
        /// value.
        /// </summary>
        void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes,out Dictionary<IPath,ResponseCode> errorsOnNodePaths);
        void EventHandled(Event @event);
        bool TryGetFileNode(IPath pPath, out IFileNode fileNode);
        bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode);
        List<INodeInfo> GetChildNodes(IPath pPath);
        /// <summary>
        /// Takes several parent paths and returns their children together in one list.
        /// </summary>
        List<INodeInfo> GetChildNodes(List<IPath> pPaths);
        bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime creationTimeUtc);
        /// <summary>
        /// Hashes the files at the given paths and returns their file nodes through a task.
        /// </summary>
        Task<List<IFileNode>> CalculateFileHash(List<IPath> paths);
    }
}
