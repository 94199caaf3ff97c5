/*
 * Declares the file system operations of one replica: node lookup and existence checks, child
 * listing, adding, updating and deleting files and directories, and reading byte ranges. It also
 * covers signatures and deltas, hashing and creating parent directories. File writes take the
 * remote replica and a virus scanning task, plus an optional shortcut candidate that defaults to
 * null.
 */
using Messaging.Enum;
using DornevioLibrsync.DornevioFile;
using SyncLib.Node;
using SyncLib.Virusscan;
using IO.Path;
using System.Collections.Generic;
using IO;

namespace SyncLib.Replica
{
    public interface IFileSystemActions
    {
        /// <summary>
        /// Every object already supplies GetHashCode, so implementers satisfy this member without
        /// writing it.
        /// </summary>
        int GetHashCode();
        bool TryGetNode(IPath pPath, out INodeInfo node);

        void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);

        List<INodeInfo> GetChildNodes(IPath pPath);
        System.Tuple<bool, string> SyncRequest(string pWorkspaceName);
        void Delete(IPath pPath, NodeType pNodeType);
        void AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, IFileNode pShortcutCandidate = null);
        void UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, IFileNode pShortcutCandidate = null);
        void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann);
        void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, BraberiaFileDelta delta);
        void AddDirectory(IDirectoryNode pNode);
        List<IFileNode> GetFiles(IPath pPath);
        List<IDirectoryNode> GetDirectories(IPath pPath);
        IFileNode GetFileNode(IPath pPath);
        IDirectoryNode GetDirectoryNode(IPath pPath);
        void UpdateNode(INodeInfo pNode);
        /// <summary>
        /// The start and end bytes are longs, but the result is a single byte array.
        /// </summary>
        byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);
        BraberiaFileSignature GetFileSignature(IPath pPath);
        BraberiaFileDelta GetFileDelta(IPath pPath, BraberiaFileSignature signature);
        /// <summary>
        /// Returns the hash and also sets maySave through an out parameter, which the caller must
        /// read alongside the hash.
        /// </summary>
        string CalculateFileHash(IFileNode pNode, out bool maySave);
        void SetSyncId(IIdentifiable uniqueId);
        void CreateParentsForNode(IPath pPath, System.Action<IDirectoryNode, string> directoryCreatedAction = null);
        /// <summary>
        /// This overload adds a directory node to start from. Both overloads accept an optional
        /// callback that receives each IDirectoryNode together with a string.
        /// </summary>
        void CreateParentsForNode(IPath pPath, IDirectoryNode pParentStartingPoint, System.Action<IDirectoryNode, string> directoryCreatedAction = null);
        bool NodeExists(INodeInfo pNode);
        bool NodeExists(IPath pPath);
        bool RenamedNodeExists(INodeInfo pNod);
        bool RenamedNodeExists(IPath pPath);
    }
}
