/*
 * Acts as a client-side proxy for a replica held by a remote sync peer. Each operation becomes a
 * request message sent through Client, and the caller blocks on the returned task unless the
 * method is async. A session starts with SyncRequest, which stores the granted SyncID, or the ID
 * is passed to the constructor. Later requests carry that ID and the WorkspaceName. Nodes returned
 * by the peer are rebuilt as RemoteFileNode or RemoteDirectoryNode objects, with paths resolved
 * through the local replica's path factory and archive. Signatures and deltas are fetched in
 * numbered parts and appended until the peer's reported part count is reached.
 */
using IO;
using IO.Path;
using Messaging.Client;
using Messaging.Request;
using Messaging.Response;
using DornevioLibrsync;
using DornevioLibrsync.DornevioFile;
using SyncLib.DB.Models;
using SyncLib.Messaging.Messages.Request;
using SyncLib.Messaging.Messages.Response;
using SyncLib.Messaging.Objects;
using SyncLib.Syncing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SyncLib.Replica
{
    public abstract class RemoteReplica : Replica, IRemoteReplica
    {
        public ISyncClient Client { get; set; }
        /// <summary>
        /// Set only by the second constructor or by a successful SyncRequest; almost every request
        /// below sends it.
        /// </summary>
        public Guid SyncID { get; private set; }
        /// <summary>
        /// Supplies the path factory, archive and root used to turn relative paths from the peer
        /// into local paths for returned nodes.
        /// </summary>
        protected ILocalReplica localReplica { get; set; }

        /// <summary>
        /// Leaves SyncID at its default until SyncRequest succeeds.
        /// </summary>
        public RemoteReplica(ISyncClient pClient, ILocalReplica pLocalReplica, string pWorkspaceName)
        {
            this.Client = pClient;
            this.WorkspaceName = pWorkspaceName;
            this.localReplica = pLocalReplica;
        }

        public RemoteReplica(ISyncClient pClient, ILocalReplica pLocalReplica, string pWorkspaceName, Guid pSyncID)
        {
            this.Client = pClient;
            this.WorkspaceName = pWorkspaceName;
            this.SyncID = pSyncID;
            this.localReplica = pLocalReplica;
        }

        /// <summary>
        /// Asks the peer whether a full sync is needed for this session and workspace, blocks for
        /// the answer and returns the flag with the peer's reason text.
        /// </summary>
        public virtual Tuple<bool, string> FullSyncRequired()
        {
            Task<Messaging.Messages.Response.FullSyncRequired> response = Client.Request<Messaging.Messages.Response.FullSyncRequired>(new Messaging.Messages.Request.FullSyncRequired(SyncID, WorkspaceName), SyncCancellationToken);
            // Wait rethrows a faulted or cancelled request wrapped in an AggregateException, so
            // transport errors surface to the caller here.
            response.Wait();
            return new Tuple<bool, string>(response.Result.Required, response.Result.Reason);
        }

        public override void ClearEvents()
        {
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.ClearEvents(SyncID), SyncCancellationToken).Wait();
        }

        /// <summary>
        /// Returns (true, new SyncID) when the peer allows the sync, otherwise (false, reason);
        /// only an allowed reply changes SyncID.
        /// </summary>
        public virtual Tuple<bool, string> SyncRequest()
        {
            Task<Messaging.Messages.Response.SyncRequest> response = Client.Request<Messaging.Messages.Response.SyncRequest>(new Messaging.Messages.Request.SyncRequest(WorkspaceName), SyncCancellationToken);
            response.Wait();
            if (response.Result.Allowed)
            {
                // Guid.Parse throws FormatException if the peer's ID string is not a GUID, and
                // SyncID then stays unchanged.
                this.SyncID = Guid.Parse(response.Result.SyncID);
                return new Tuple<bool, string>(response.Result.Allowed, response.Result.SyncID);
            }
            return new Tuple<bool, string>(response.Result.Allowed, response.Result.Reason);

        }

        /// <summary>
        /// A missing node, or one that is neither a file nor a directory, yields false with node
        /// set to null.
        /// </summary>
        public override bool TryGetNode(IPath pPath, out INodeInfo node)
        {
            var response = Client.Request<Messaging.Messages.Response.GetNode>(new Messaging.Messages.Request.GetNode(SyncID, pPath.Relative, WorkspaceName), SyncCancellationToken);
            response.Wait();
            var j = response.Result.Node;

            // The peer's relative path is mapped to a local path; if the local archive already
            // knows that path, the archive node's Path is used instead, so the returned node
            // carries the archive's path.
            IPath path = j != null ? localReplica.PathFactory.CreateFromRelativePath(j.RelativePath) : null;
            if (path != null && localReplica.Archive.TryGetNode(path, out INodeInfo nodeArch)) path = nodeArch.Path;

            if (j != null && j.Type == NodeType.File)
                node = new RemoteFileNode(localReplica.Root.Root, j, path);
            else if (j != null && j.Type == NodeType.Directory)
                node = new RemoteDirectoryNode(localReplica.Root.Root, j, path);
            else
                node = null;

            return node != null;
        }

        /// <summary>
        /// Asks the peer to rebuild its archive index and blocks until it acknowledges.
        /// </summary>
        public override void IndexFullArchive()
        {
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.UpdateArchive(SyncID, WorkspaceName), SyncCancellationToken).Wait();
        }

        /// <summary>
        /// Same request as IndexFullArchive, but awaited instead of blocking the thread.
        /// </summary>
        public override async Task IndexFullArchiveAsync()
        {
            await Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.UpdateArchive(SyncID, WorkspaceName), SyncCancellationToken);
        }

        public override void ReindexPaths(List<IPath> paths)
        {
            // Only each path's Relative part is sent, in list order, in a single request.
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.ReindexPaths(SyncID, WorkspaceName, paths.Select(p => p.Relative).ToList()), SyncCancellationToken).Wait();
        }

        public override async Task ReindexPathsAsync(List<IPath> paths)
        {
            await Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.ReindexPaths(SyncID, WorkspaceName, paths.Select(p => p.Relative).ToList()), SyncCancellationToken);
        }

        public override void ReindexPath(IPath pPath)
        {
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.ReindexPath(SyncID, pPath.Relative, WorkspaceName), SyncCancellationToken).Wait();
        }

        public override async Task ReindexPathAsync(IPath pPath)
        {
            await Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.ReindexPath(SyncID, pPath.Relative, WorkspaceName), SyncCancellationToken);
        }

        /// <summary>
        /// Unlike most calls here, Wait receives the cancellation token. Cancelling ends the wait
        /// with OperationCanceledException even if the request is still pending.
        /// </summary>
        public override void Delete(IPath pPath, NodeType pNodeType)
        {
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.Delete(SyncID, pPath.Relative, pNodeType, WorkspaceName), this.SyncCancellationToken).Wait(this.SyncCancellationToken);
        }

        public void AddFile(IFileNode pNode, ILocalReplica pRemoteReplica)
        {
            // The token comes from the passed replica, not from this replica's
            // SyncCancellationToken; UpdateFile and both UpdateFileRsync overloads do the same.
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.AddFile(SyncID, pNode, WorkspaceName), pRemoteReplica.SyncCancellationToken).Wait();
        }

        public virtual void UpdateFile(IFileNode pNode, ILocalReplica pRemoteReplica)
        {
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.UpdateFile(SyncID, pNode, WorkspaceName), pRemoteReplica.SyncCancellationToken).Wait();
        }

        public virtual void UpdateFileRsync(IFileNode pNode, ILocalReplica pRemoteReplica)
        {
            // Sends only the node and no delta.
            Client.Request<ACK>(new Messaging.Messages.Request.UpdateFileRsync(SyncID, pNode, WorkspaceName), pRemoteReplica.SyncCancellationToken).Wait();
        }

        public virtual void UpdateFileRsync(IFileNode pNode, ILocalReplica pRemoteReplica, BraberiaFileDelta delata)
        {
            // Sends the delta bytes the caller already computed, together with the node.
            Client.Request<ACK>(new Messaging.Messages.Request.UpdateFileRsyncWithDelta(SyncID, pNode, delata.Delta, WorkspaceName), pRemoteReplica.SyncCancellationToken).Wait();
        }

        public override void AddDirectory(IDirectoryNode pNode)
        {
            // As in Delete, the wait itself observes SyncCancellationToken.
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.AddDirectory(SyncID, pNode, WorkspaceName), this.SyncCancellationToken).Wait(this.SyncCancellationToken);
        }

        public override bool TryGetFileNode(IPath pPath, out IFileNode fileNode)
        {
            fileNode = null;
            var response = Client.Request<Messaging.Messages.Response.GetFileNode>(new Messaging.Messages.Request.GetFileNode(SyncID, pPath.Relative, WorkspaceName), SyncCancellationToken);
            response.Wait();
            var j = response.Result.Node;
            // Only file replies are accepted; a directory reply is treated as not found and
            // returns false.
            if (j != null && j.Type == NodeType.File)
            {
                IPath path = localReplica.PathFactory.CreateFromRelativePath(j.RelativePath);
                // Path resolution matches TryGetNode but consults only file entries in the
                // archive.
                if (localReplica.Archive.TryGetFileNode(path, out IFileNode nodeArch)) path = nodeArch.Path;
                fileNode = new RemoteFileNode(localReplica.Root.Root, j, path);
            }
            else
                fileNode = null;
            return fileNode != null;
        }

        public override bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode)
        {
            var response = Client.Request<Messaging.Messages.Response.GetDirectoryNode>(new Messaging.Messages.Request.GetDirectoryNode(SyncID, pPath.Relative, WorkspaceName), SyncCancellationToken);
            response.Wait();
            var j = response.Result.Node;
            // A file reply is treated as not found; the archive lookup is limited to directory
            // entries.
            if (j != null && j.Type == NodeType.Directory)
            {
                IPath path = localReplica.PathFactory.CreateFromRelativePath(j.RelativePath);
                if(localReplica.Archive.TryGetDirectoryNode(path, out IDirectoryNode nodeArch)) path = nodeArch.Path;
                directoryNode = new RemoteDirectoryNode(localReplica.Root.Root, j, path);
            }
            else
                directoryNode = null;
            return directoryNode != null;
        }

        public override void UpdateNode(INodeInfo pNode)
        {
            // Sends the whole node to the peer and blocks until it is acknowledged.
            Client.Request<global::Messaging.Response.ACK>(new Messaging.Messages.Request.UpdateNode(SyncID, pNode, WorkspaceName), this.SyncCancellationToken).Wait();
        }

        public virtual byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte, long pProcessedBytes)
        {
            // Fetches one byte range of the file by relative path; pProcessedBytes is passed along
            // unchanged, and the reply's Data is returned as is.
            var response = Client.Request<Messaging.Messages.Response.FileDataRequest>(new Messaging.Messages.Request.FileDataRequest(SyncID, pNode.Path.Relative, pStartByte, pEndByte, pProcessedBytes, WorkspaceName), SyncCancellationToken);
            response.Wait();
            return response.Result.Data;
        }

        /// <summary>
        /// No message is sent to the peer when an event is handled.
        /// </summary>
        public override void EventHandled(Event @event)
        {
        }

        public double SyncReport(bool pUpdateTimers, SyncResult pSyncResult, SyncType pSyncType, List<SyncProblem> problems)
        {
            // Sent with the default token, so SyncCancellationToken cannot cancel the report; the
            // peer's SecondsSinceLastUpdate is returned.
            Task<Messaging.Messages.Response.SyncReport> response = Client.Request<Messaging.Messages.Response.SyncReport>(new Messaging.Messages.Request.SyncReport(SyncID, WorkspaceName, pUpdateTimers, pSyncResult, pSyncType, problems), default);
            response.Wait();
            return response.Result.SecondsSinceLastUpdate;
        }

        /// <summary>
        /// Fetches the signature in parts. Parts starts at 1, so at least one request goes out,
        /// then each reply's TotalParts replaces it. With TotalParts 3, parts 0, 1 and 2 are
        /// requested and appended in that order; with 0 or 1, only part 0 is fetched.
        /// </summary>
        public override BraberiaFileSignature GetFileSignature(IPath pPath)
        {
            int part = 0;
            int parts = 1;
            BraberiaFileSignature sig = new BraberiaFileSignature();
            do
            {
                // The chunk size is read from the rsync configuration on every iteration and sent
                // with the request; the default token makes the loop uncancellable.
                Task<Messaging.Messages.Response.GetFileSignature> response = Client.Request<Messaging.Messages.Response.GetFileSignature>(new Messaging.Messages.Request.GetFileSignature(SyncID, pPath.Relative, part, RSyncConfigurations.Instance.GetConfig(RSyncConfigurationKeys.transitionChunkSize).TransitionChunkSize), default(System.Threading.CancellationToken));
                response.Wait();
                Messaging.Messages.Response.GetFileSignature respons = response.Result;
                sig.Append(respons.Signature);
                parts = respons.TotalParts;
                part++;
            } while (part < parts);
            return sig;
        }

        /// <summary>
        /// Requests a delta without sending any local signature, using the same part loop as
        /// GetFileSignature.
        /// </summary>
        public BraberiaFileDelta GetFileDelta(string pRelativePath)
        {
            int part = 0;
            int parts = 1;
            BraberiaFileDelta delta = new BraberiaFileDelta();
            do
            {
                Task<Messaging.Messages.Response.GetFileDelta> response = Client.Request<Messaging.Messages.Response.GetFileDelta>(new Messaging.Messages.Request.GetFileDeltaUnsigned(SyncID, pRelativePath, part, RSyncConfigurations.Instance.GetConfig(RSyncConfigurationKeys.transitionChunkSize).TransitionChunkSize), default(System.Threading.CancellationToken));
                response.Wait();
                Messaging.Messages.Response.GetFileDelta respons = response.Result;
                delta.Append(respons.Delta);
                parts = respons.TotalParts;
                part++;
            } while (part < parts);
            return delta;
        }

        public override BraberiaFileDelta GetFileDelta(IPath pPath, BraberiaFileSignature signature)
        {
            int part = 0;
            int parts = 1;
            BraberiaFileDelta delta = new BraberiaFileDelta();
            do
            {
                // The full signature is resent with every part request, and the delta parts are
                // appended in request order.
                Task<Messaging.Messages.Response.GetFileDelta> response = Client.Request<Messaging.Messages.Response.GetFileDelta>(new Messaging.Messages.Request.GetFileDelta(SyncID, pPath.Relative, signature.Signature, part, RSyncConfigurations.Instance.GetConfig(RSyncConfigurationKeys.transitionChunkSize).TransitionChunkSize), default(System.Threading.CancellationToken));
                response.Wait();
                Messaging.Messages.Response.GetFileDelta respons = response.Result;
                delta.Append(respons.Delta);
                parts = respons.TotalParts;
                part++;
            } while (part < parts);
            return delta;
        }

        /// <summary>
        /// Has the peer compute the hash and returns the rebuilt file node, or null when the reply
        /// has no node or is not a file.
        /// </summary>
        public override IFileNode CalculateFileHash(IPath pPath)
        {
            var response = Client.Request<Messaging.Messages.Response.CalculateFileHash>(new Messaging.Messages.Request.CalculateFileHash(SyncID, pPath.Relative, WorkspaceName), SyncCancellationToken);
            response.Wait();
            var j = response.Result.Node;
            if (j != null && j.Type == NodeType.File)
            {
                IPath path = localReplica.PathFactory.CreateFromRelativePath(j.RelativePath);
                if (localReplica.Archive.TryGetFileNode(path, out IFileNode nodeArch)) path = nodeArch.Path;
                return new RemoteFileNode(localReplica.Root.Root, j, path);
            }
            return null;
        }

        #region IDisposable Support
        private readonly bool disposed = false;
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            base.Dispose(disposing);
        }
        #endregion
    }
}
