/*
 * Declares file system helper operations with largely the same members as IFileSystemActions. It
 * omits GetHashCode, SyncRequest, CalculateFileHash, SetSyncId and both RenamedNodeExists
 * overloads. It adds ShortcutFileSync and an UpdateNode overload that takes a second node. As in
 * IFileSystemActions, file writes take the remote replica, a virus scanning task and an optional
 * shortcut candidate.
 */
using Messaging.Enum;
using DornevioLibrsync.DornevioFile;
using SyncLib.Cancellation;
using SyncLib.DB.Models;
using SyncLib.Event;
using SyncLib.Filter;
using SyncLib.Node;
using SyncLib.Node.Validate;
using SyncLib.Node.Validate.Path;
using SyncLib.Problems;
using SyncLib.Virusscan;
using IO.Path;
using System;
using System.Collections.Generic;
using ActionType = SyncLib.DB.ActionType;
using System.IO.Abstractions;
using SyncLib.DB;
using IO;

namespace SyncLib.Replica
{
    public interface IFileSystemHelper
    {
        void AddDirectory(IDirectoryNode pNode);
        void AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, IFileNode pShortcutCandidate = null);
        void Delete(IPath path, NodeType pNodeType);
        List<IDirectoryNode> GetDirectories(IPath path);
        IDirectoryNode GetDirectoryNode(IPath path);
        byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);
        BraberiaFileDelta GetFileDelta(IPath path, BraberiaFileSignature signature);
        IFileNode GetFileNode(IPath path);
        List<IFileNode> GetFiles(IPath path);
        BraberiaFileSignature GetFileSignature(IPath path);
        bool TryGetNode(IPath path, out INodeInfo node);

        void GetNodes(List<IPath> pRelativePaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);
        List<INodeInfo> GetChildNodes(IPath path);
        /// <summary>
        /// Returns a bool for a candidate and target pair. AddFile and UpdateFile take the same
        /// kind of candidate as an optional argument that defaults to null.
        /// </summary>
        bool ShortcutFileSync(IFileNode pShortcutCandidateNode, IFileNode pTargetNode);
        void UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, IFileNode pShortcutCandidate = null);
        void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann);
        void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, BraberiaFileDelta delta);
        void UpdateNode(INodeInfo pNode);
        /// <summary>
        /// Takes a second INodeInfo, pRemoteNode, next to the node being updated.
        /// </summary>
        void UpdateNode(INodeInfo pNode, INodeInfo pRemoteNode);
        void CreateParentsForNode(IPath path, System.Action<IDirectoryNode, string> directoryCreatedAction = null);
        void CreateParentsForNode(IPath path, IDirectoryNode pParentStartingPoint, System.Action<IDirectoryNode, string> directoryCreatedAction = null);
        bool NodeExists(INodeInfo pNode);
        bool NodeExists(IPath path);
    }
}
