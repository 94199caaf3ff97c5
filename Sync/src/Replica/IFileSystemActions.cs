/*
 * Contract for filesystem work behind a replica: looking up nodes by path, listing children, files
 * and directories, creating and deleting nodes, and checking whether nodes exist. File content
 * moves from an IRemoteReplica through methods that return a Task. The interface also covers
 * byte-range reads, signature and delta computation for delta-based updates, hash calculation, and
 * checks on whether a partial download can resume.
 */
using DeltaSync.DornevioFile;
using IO;
using IO.Path;
using Messaging.Enum;
using DaldeNor;
using Sync.Messaging.Enum;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sync.Replica
{
    public interface IFileSystemActions
    {
        int GetHashCode();
        bool TryGetNode(IPath pPath, out INodeInfo node);
        void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);
        List<INodeInfo> GetChildNodes(IPath pPath);
        Tuple<bool, string> SyncRequest(string pWorkspaceName);
        void Delete(IPath pPath, NodeType pNodeType);
        /// <summary>
        /// Takes the remote replica as the source of content, plus a TransferType.
        /// </summary>
        Task AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType);
        Task UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType);
        Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica);
        /// <summary>
        /// This overload takes a ready BraberiaFileDelta, such as the one GetFileDelta builds from
        /// a BraberiaFileSignature. The other overload takes no delta.
        /// </summary>
        Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delta);
        void AddDirectory(IDirectoryNode pNode);
        List<IFileNode> GetFiles(IPath pPath);
        List<IDirectoryNode> GetDirectories(IPath pPath);
        IFileNode GetFileNode(IPath pPath);
        IDirectoryNode GetDirectoryNode(IPath pPath);
        void UpdateNode(INodeInfo pNode);
        /// <summary>
        /// Reads the byte range between pStartByte and pEndByte of the file as an array.
        /// </summary>
        byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);
        BraberiaFileSignature GetFileSignature(IPath pPath);
        BraberiaFileDelta GetFileDelta(IPath pPath, BraberiaFileSignature signature);
        /// <summary>
        /// Returns the hash as a string, and sets maySave alongside it through the out parameter.
        /// </summary>
        string CalculateFileHash(IFileNode pNode, out bool maySave);
        /// <summary>
        /// Checks a temporary file's hash, size and last write time against the node, to decide
        /// whether a transfer may resume.
        /// </summary>
        bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime lastWriteTime);
        void SetSyncId(IIdentifiable uniqueId);
        void CreateParentsForNode(IPath pPath, Action<IDirectoryNode, string> directoryCreatedAction = null);
        /// <summary>
        /// Like the overload above, but takes a parent directory node as the starting point. In
        /// both overloads the callback takes a directory node and a string, and it is null by
        /// default.
        /// </summary>
        void CreateParentsForNode(IPath pPath, IDirectoryNode pParentStartingPoint, Action<IDirectoryNode, string> directoryCreatedAction = null);
        bool NodeExists(INodeInfo pNode);
        bool NodeExists(IPath pPath);
        /// <summary>
        /// Paired with NodeExists: there is one overload for a node and one for a path.
        /// </summary>
        bool RenamedNodeExists(INodeInfo pNod);
        bool RenamedNodeExists(IPath pPath);
    }
}
