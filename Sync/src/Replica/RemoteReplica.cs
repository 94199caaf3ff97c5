/*
 * Acts as the workspace's remote side by turning node queries, uploads, downloads and reports into
 * requests on an ISyncClient. Every request carries WorkspaceName, and most also carry SyncID,
 * which SyncRequest fills in when the server allows a sync unless a constructor already supplied
 * it. Most methods check the relative path with PathHelper.IsSafePath before sending, and nodes
 * the server returns are rebuilt on the local replica's root. SyncRequest, TryGetNode, UpdateNode,
 * SyncReport and GetDownloadUrl block the caller until the reply arrives, while the other requests
 * are awaited.
 */
using Messaging.Client;
using Messaging.Enum;
using Sync.Messaging;
using Sync.Messaging.Enum;
using Sync.Messaging.Messages.Request;
using Sync.Messaging.Messages.Response;
using Messaging.Response;
using Sync.Messaging.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeltaSync.DornevioFile;
using IO;
using IO.Path;
using Sync.Node;
using SyncLib.DB.Models;
using Sync.Node.ExtensionMethods;

namespace Sync.Replica
{
    /// <summary>
    /// This class represents all remote devices in the workspace.
    /// </summary>
    public abstract class RemoteReplica : Replica, IRemoteReplica
    {
        private readonly bool disposed;

        /// <summary>
        /// The single channel for every request below; it has a public setter, so replacing it
        /// affects all later calls.
        /// </summary>
        public ISyncClient Client { get; set; }
        /// <summary>
        /// Stays Guid.Empty until SyncRequest succeeds or the four-argument constructor supplies
        /// it, so requests sent earlier carry an empty id.
        /// </summary>
        public Guid SyncID { get; private set; }
        /// <summary>
        /// Only its Root.Root is used here, as the base onto which server node data is mapped.
        /// </summary>
        protected ILocalReplica localReplica { get; set; }

        /// <summary>
        /// SyncID is left unset; call SyncRequest before the id-bearing requests.
        /// </summary>
        public RemoteReplica(ISyncClient pClient, ILocalReplica pLocalReplica, string pWorkspaceName)
        {
            Client = pClient;
            WorkspaceName = pWorkspaceName;
            localReplica = pLocalReplica;
        }

        /// <summary>
        /// Takes an existing sync id, so SyncRequest is not needed before other requests.
        /// </summary>
        public RemoteReplica(ISyncClient pClient, ILocalReplica pLocalReplica, string pWorkspaceName, Guid pSyncID)
        {
            Client = pClient;
            WorkspaceName = pWorkspaceName;
            SyncID = pSyncID;
            localReplica = pLocalReplica;
        }


        /// <summary>
        /// Blocks until the server answers. When sync is allowed the returned string is the sync
        /// id, which is also stored; otherwise it is the refusal reason.
        /// </summary>
        public virtual Tuple<bool, string, Messaging.Enum.TransferType, bool, string> SyncRequest()
        {
            // The request and response types share the name SyncRequest and differ only by
            // namespace.
            var task = Client.Request<Messaging.Messages.Response.SyncRequest>(new Messaging.Messages.Request.SyncRequest(WorkspaceName), SyncCancellationToken);
            task.Wait();
            if (task.Result.Allowed)
            {
                // Guid.Parse throws if an allowed response carries a malformed id.
                SyncID = Guid.Parse(task.Result.SyncId);
                // Items are, in order: allowed, sync id, transfer type, whether a full sync is
                // required, and its reason.
                return new Tuple<bool, string, Messaging.Enum.TransferType,bool, string>(task.Result.Allowed, task.Result.SyncId, task.Result.TransferType, task.Result.FullSyncRequired, task.Result.FullSyncRequiredReason);
            }
            else
                return new Tuple<bool, string, Messaging.Enum.TransferType, bool, string>(task.Result.Allowed, task.Result.Reason, task.Result.TransferType, task.Result.FullSyncRequired, task.Result.FullSyncRequiredReason);
        }
        public override bool TryGetNode(IPath pPath, out INodeInfo nodeInfo)
        {
            // Paths are checked before every request, so an unsafe path never reaches the server.
            if (!PathHelper.IsSafePath(pPath.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pPath.Relative + "] contains invalid characters.");
            }

            // A one-element path list is sent, so at most one node is expected back.
            var getNodesTask = Client.Request<Messaging.Messages.Response.GetNodes>(new Messaging.Messages.Request.GetNodes(SyncID, new List<string> { pPath.Relative }, WorkspaceName), SyncCancellationToken);

            // Blocks the caller until the server replies or the token cancels.
            var r = getNodesTask.GetAwaiter().GetResult();

            // Only the first returned node counts; an empty list means the node is absent.
            var jsonNodeInfo = r.Nodes.FirstOrDefault();

            if (jsonNodeInfo == null)
            {
                nodeInfo = null;
                return false;
            }

            // Server node data is mapped onto the local root so its paths resolve locally.
            nodeInfo = jsonNodeInfo.ToNodeInfo(localReplica.Root.Root);
            return true;
        }

        /// <summary>
        /// Returns the ACK status as it arrives, so the caller decides what a non-success code
        /// means.
        /// </summary>
        public async Task<ResponseCode> Delete(IPath pPath, NodeType pNodeType)
        {
            var response = await Client.Request<ACK>(new Messaging.Messages.Request.Delete(SyncID, pPath.Relative, pNodeType, WorkspaceName), SyncCancellationToken);
            return response.Status;
        }


        /// <summary>
        /// The ACK is not inspected; the task completes once the server has answered.
        /// </summary>
        public async Task AddFile(IFileNode pNode, ILocalReplica pRemoteReplica)
        {
            if (!PathHelper.IsSafePath(pNode.Path.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pNode.Path.Relative + "] contains invalid characters.");
            }

            // Add and update send the same UpdateNode message; the token is taken from the passed
            // replica, not from this one.
            var ack = await Client.Request<ACK>(new Messaging.Messages.Request.UpdateNode(SyncID, pNode, WorkspaceName), pRemoteReplica.SyncCancellationToken);
        }

        /// <summary>
        /// Virtual, so a derived replica can replace how file updates are sent.
        /// </summary>
        public virtual async Task UpdateFile(IFileNode pNode, ILocalReplica pRemoteReplica)
        {
            if (!PathHelper.IsSafePath(pNode.Path.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pNode.Path.Relative + "] contains invalid characters.");
            }

            await Client.Request<ACK>(new Messaging.Messages.Request.UpdateNode(SyncID, pNode, WorkspaceName), pRemoteReplica.SyncCancellationToken);
        }


        /// <summary>
        /// Unlike the file methods, this uses this replica's own cancellation token.
        /// </summary>
        public async Task AddDirectory(IDirectoryNode pNode)
        {
            if (!PathHelper.IsSafePath(pNode.Path.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pNode.Path.Relative + "] contains invalid characters.");
            }

            await Client.Request<ACK>(new Messaging.Messages.Request.UpdateNode(SyncID, pNode, WorkspaceName), SyncCancellationToken);
        }


        /// <summary>
        /// The path is checked here and then again inside TryGetNode, and both checks throw the
        /// same SyncException.
        /// </summary>
        public override bool TryGetFileNode(IPath pPath, out IFileNode fileNode)
        {
            if (!PathHelper.IsSafePath(pPath.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pPath.Relative + "] contains invalid characters.");
            }

            INodeInfo nodeInfo;
            // A node that exists with the other type is reported as not found.
            if (TryGetNode(pPath, out nodeInfo) && nodeInfo.Type == NodeType.File)
            {
                // Type was checked as File just before, so the cast relies on ToNodeInfo producing
                // an IFileNode for file entries.
                fileNode = nodeInfo as IFileNode;
                return true;
            }

            fileNode = null;
            return false;
        }

        /// <summary>
        /// Mirrors TryGetFileNode for directories; a file at the path gives false.
        /// </summary>
        public override bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode)
        {
            if (!PathHelper.IsSafePath(pPath.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pPath.Relative + "] contains invalid characters.");
            }

            INodeInfo nodeInfo;
            if (TryGetNode(pPath, out nodeInfo) && nodeInfo.Type == NodeType.Directory)
            {
                directoryNode = nodeInfo as IDirectoryNode;
                return true;
            }

            directoryNode = null;
            return false;
        }

        /// <summary>
        /// Synchronous form of the update request; it blocks until the ACK arrives and discards the
        /// ACK.
        /// </summary>
        public void UpdateNode(INodeInfo pNode)
        {
            if (!PathHelper.IsSafePath(pNode.Path.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pNode.Path.Relative + "] contains invalid characters.");
            }

            var getNodesTask = Client.Request<ACK>(new Messaging.Messages.Request.UpdateNode(SyncID, pNode, WorkspaceName), SyncCancellationToken);

            // GetAwaiter().GetResult() rethrows a request failure directly rather than wrapped in
            // an AggregateException.
            var r = getNodesTask.GetAwaiter().GetResult();
        }

        public virtual async Task<byte[]> GetFile(IFileNode pNode, long pStartByte, long pEndByte, long pProcessedBytes)
        {
            if (!PathHelper.IsSafePath(pNode.Path.Relative))
            {
                throw new global::Messaging.SyncException(ResponseCode.CONTAINS_INVALID_CHARACTER, "Path [" + pNode.Path.Relative + "] contains invalid characters.");
            }

            // Only the byte range from pStartByte to pEndByte is requested, and the raw Data bytes
            // are returned as sent.
            var response = await Client.Request<Messaging.Messages.Response.FileDataRequest>(new Messaging.Messages.Request.FileDataRequest(SyncID, pNode.Path.Relative, pStartByte, pEndByte, WorkspaceName), SyncCancellationToken);
            return response.Data;
        }

        /// <summary>
        /// The remote side keeps no state for handled events.
        /// </summary>
        public override void EventHandled(Event @event)
        {
            // Do nothing.
        }

        // Client Report
        public double SyncReport(SyncResult pSyncResult, SyncType pSyncType, List<SyncProblem> problems)
        {
            // This request takes no cancellation token and blocks until the server answers.
            var ack = Client.Request<Messaging.Messages.Response.SyncReport>(new Messaging.Messages.Request.SyncReport(SyncID, WorkspaceName, (Messaging.SyncResult)pSyncResult, (Messaging.SyncType)pSyncType, problems));
            // Wait() wraps a request failure in an AggregateException, which propagates to the
            // caller.
            ack.Wait();
            // The server's seconds-since-last-update value is the method's only result.
            return ack.Result.SecondsSinceLastUpdate;
        }

        public string GetDownloadUrl(INodeInfo node)
        {   
            try
            {
                // The path is sent without the IsSafePath check used elsewhere, and any problem
                // surfaces only through the catch below.
                Task<Messaging.Messages.Response.GetDownloadUrl> getDowanloadUrlTask = Client.Request<Messaging.Messages.Response.GetDownloadUrl>(new Messaging.Messages.Request.GetDownloadUrl(SyncID, node.Path.Relative), SyncCancellationToken);

                // Cancellation or any request failure gives an empty string rather than an
                // exception.
                getDowanloadUrlTask.Wait(SyncCancellationToken);
                // Reached only after Wait returns, so Result does not block again.
                return getDowanloadUrlTask.Result.Uri;
            }
            catch (Exception)
            {
                // Wait throws OperationCanceledException on cancel and AggregateException on
                // failure; both end here.
                return string.Empty;
            }
        }
        /// <summary>
        /// Sends all relative paths in one GetFileHash request and returns the server's entries as
        /// file nodes in the order the server lists them.
        /// </summary>
        public override async Task<List<IFileNode>> CalculateFileHash(List<IPath> paths)
        {
            // The hash request takes no cancellation token.
            var r = await Client.Request<Messaging.Messages.Response.GetNodes>(new Messaging.Messages.Request.GetFileHash(SyncID)
            {
                Paths = paths.Select(p => p.Relative).ToList()
            });

            // Read once before the projection so every returned node shares the same root
            // instance.
            var rootNode = localReplica.Root.Root;
            // Returned entries are mapped onto the local root as file nodes.
            return r.Nodes.Select(n => n.ToFileNode(rootNode, true)).ToList();
        }
    }
}
