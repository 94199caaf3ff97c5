/*
 * Implements IFileSystemActions for the client side. Every file and directory operation on a
 * relative path is forwarded to one FileSystemHelper, which the constructor builds around the
 * local replica it is given. SyncRequest is the only method with logic of its own. It decides
 * whether a named workspace may sync by checking, in order, the persistent connection status from
 * ServiceMonitorAdapter, the workspace's sync client from PersistentConnectionManager, and whether
 * each logged-on account is authenticated in that client. It returns an allowed flag with a reason
 * text and logs the reason at debug level when sync is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using SyncLib;
using SyncLib.Communication;
using SyncLib.Communication.Messages;
using SyncLib.Database;
using SyncLib.Messaging;
using SyncLib.Replica;
using BelnoZo.Business.Virus;
using BelnoZo.Utility;
using Utilities;
using log4net;

using BelnoZo.Data.Virtualdrive;
using BelnoZo.Data;
using Utilities.Interfaces;
using BelnoZo.Data.Helper;
using DornevioLibrsync.DornevioFile;
using BelnoZo.Business.Helper;

namespace BelnoZo.Business.Actions
{
    public class ClientFileSystemActions : IFileSystemActions
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned only in the constructor, so all delegating members work against the same local
        /// replica.
        /// </summary>
        private FileSystemHelper _fileSystemHelper;

        public ClientFileSystemActions(ILocalReplica pLocalReplica)
        {
            _fileSystemHelper = new FileSystemHelper(pLocalReplica);
        }

        /// <summary>
        /// Item1 is true and Item2 stays empty only when the status is Available or Unknown, the
        /// client exists and is Connected, and no logged-on account is missing from its
        /// AuthContext. Otherwise Item1 is false and Item2 gives the reason.
        /// </summary>
        public Tuple<bool, string> SyncRequest(string pWorkspaceName)
        {
            var syncIsAllowed = true;
            var errormessage = "";
            var status = ServiceMonitorAdapter.getInstance().getStatus(pWorkspaceName, Service.PersistentConnection);

            switch (status)
            {
                case AvailabilityStatus.Available:
                // Unknown is handled like Available, so an undetermined status does not block sync
                // on its own; the client and account checks still decide.
                case AvailabilityStatus.Unknown:
                    var workspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);

                    var isyncclient = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(workspace);
                    // A null client and a client in any state but Connected are both refused. The
                    // break leaves the switch at once, so the account loop never runs against a
                    // null client.
                    if (isyncclient == null || isyncclient.Status != SyncLib.Messaging.Enum.ConnectionStatus.Connected)
                    {
                        syncIsAllowed = false;
                        errormessage = string.Format("SyncClient for workspace {0} is not connected yet.", pWorkspaceName);
                        break;
                    }

                    // The loop does not stop at the first failure. If accounts A and B are both
                    // unauthenticated, errormessage ends up naming B. With no logged-on accounts
                    // the loop does nothing and sync stays allowed.
                    foreach (var account in AccountFactory.getInstance().getAllLoggedOnAccountStringsByWorkspaceName(pWorkspaceName))
                    {
                        if (!isyncclient.AuthContext.GetAccounts().Contains(account))
                        {
                            syncIsAllowed = false;
                            errormessage = string.Format("Account {0} is not authenticated in the SyncClient for workspace {1}.", account, pWorkspaceName);
                        }
                    }

                    break;
                // Any other status refuses sync, and the message carries the status name.
                default:
                    syncIsAllowed = false;
                    errormessage = string.Format("The persistent server connection is in status {0}", status.ToString());
                    break;
            }

            if (!syncIsAllowed)
            {
                Log.Debug(String.Format("Returning Client sync not allowed: {0}", errormessage));
            }

            return new Tuple<bool, string>(syncIsAllowed, errormessage);
        }

        public INodeInfo GetNode(string pRelativePath)
        {
            return _fileSystemHelper.GetNode(pRelativePath);
        }

        public List<INodeInfo> GetNodes(string pRelativePath)
        {
            return _fileSystemHelper.GetNodes(pRelativePath);
        }

        public bool NodeExists(string pRelativePath)
        {
            return _fileSystemHelper.NodeExists(pRelativePath);
        }

        public void Delete(string pRelativePath, NodeType pNodeType)
        {
            _fileSystemHelper.Delete(pRelativePath, pNodeType);
        }


        public void AddFile(IFileNode pNode, IReplica pRemoteReplica, IVirusScanningTask pVirsuScann, Action LoadCompleted = null, IFileNode pShortcutCandidate = null)
        {
            _fileSystemHelper.AddFile(pNode, pRemoteReplica, new DummyVirusScanningTask(), LoadCompleted, pShortcutCandidate);
        }

        public void UpdateFile(IFileNode pNode, IReplica pRemoteReplica, IVirusScanningTask pVirsuScann, Action LoadCompleted = null, IFileNode pShortcutCandidate = null)
        {
            _fileSystemHelper.UpdateFile(pNode, pRemoteReplica, new DummyVirusScanningTask(), LoadCompleted, pShortcutCandidate);
        }

        /// <summary>
        /// Update File with RSYNC
        /// </summary>
        public void UpdateFileRsync(IFileNode pNode, IReplica pRemoteReplica, IVirusScanningTask pVirsuScann, Action LoadCompleted = null)
        {
            _fileSystemHelper.UpdateFileRsync(pNode, pRemoteReplica, pVirsuScann, LoadCompleted);
        }

        /// <summary>
        /// Update File with RSYNC
        /// </summary>
        public void UpdateFileRsync(IFileNode pNode, IReplica pRemoteReplica, IVirusScanningTask pVirsuScann, BraberiaFileDelta delta, Action LoadCompleted = null)
        {
            // This overload takes a BraberiaFileDelta the caller already holds and hands it to the
            // helper together with the given virus scanning task.
            _fileSystemHelper.UpdateFileRsync(pNode, pRemoteReplica, pVirsuScann, delta, LoadCompleted);
        }

        public void AddDirectory(IDirectoryNode pNode)
        {
            _fileSystemHelper.AddDirectory(pNode);
        }

        public List<IFileNode> GetFiles(string pRelativePath)
        {
            return _fileSystemHelper.GetFiles(pRelativePath);
        }

        public List<IDirectoryNode> GetDirectories(string pRelativePath)
        {
            return _fileSystemHelper.GetDirectories(pRelativePath);
        }

        public IFileNode GetFileNode(string pRelativePath)
        {
            return _fileSystemHelper.GetFileNode(pRelativePath);
        }

        public IDirectoryNode GetDirectoryNode(string pRelativePath)
        {
            return _fileSystemHelper.GetDirectoryNode(pRelativePath);
        }

        public void UpdateNode(INodeInfo pNode)
        {
            _fileSystemHelper.UpdateNode(pNode);
        }

        /// <summary>
        /// The byte range goes to the helper unchanged; this class does no bounds checking on it.
        /// </summary>
        public byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte)
        {
            return _fileSystemHelper.GetFile(pNode, pStartByte, pEndByte);
        }

        /// <summary>
        /// The types chain: this signature is what GetFileDelta takes, and its BraberiaFileDelta
        /// result is what the second UpdateFileRsync overload accepts.
        /// </summary>
        public BraberiaFileSignature GetFileSignature(string pRelativePath)
        {
            return _fileSystemHelper.GetFileSignature(pRelativePath);
        }

        public BraberiaFileDelta GetFileDelta(string pRelativePath, BraberiaFileSignature signature)
        {
            return _fileSystemHelper.GetFileDelta(pRelativePath,signature);
        }

    }
}
