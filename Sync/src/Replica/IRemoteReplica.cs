/*
 * Remote side of IReplica. Its file, directory and delete operations return tasks, and it adds
 * sync reporting and download URLs.
 */
using Sync.Messaging;
using IO;
using IO.Path;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sync.Messaging.Objects;
using Logging;
using Messaging.Enum;

namespace Sync.Replica
{
    public interface IRemoteReplica : IReplica
    {
        /// <summary>
        /// Takes a sync result, a sync type and a list of problems, and returns a double.
        /// </summary>
        double SyncReport(SyncResult pSyncResult, SyncType pSyncType, List<SyncProblem> problems);
        /// <summary>
        /// Besides the byte range, it takes the count of bytes already processed, which the local
        /// GetFile does not.
        /// </summary>
        Task<byte[]> GetFile(IFileNode pNode, long pStartByte, long pEndByte, long pProcessedBytes);
        Task AddFile(IFileNode pNode, ILocalReplica pRemoteReplica);
        /// <summary>
        /// Returns its ResponseCode through a Task, unlike the synchronous local Delete.
        /// </summary>
        Task<ResponseCode> Delete(IPath pPath, NodeType pNodeType);
        Task AddDirectory(IDirectoryNode pNode);
        Task UpdateFile(IFileNode pNode, ILocalReplica pRemoteReplica);
        void UpdateNode(INodeInfo pNode);
        
        string GetDownloadUrl(INodeInfo node);
    }
}
