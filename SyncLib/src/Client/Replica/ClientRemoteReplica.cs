using Ignores;
using IO;
using IO.Path;
using Logging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Request;
using Messaging.Response;
using DaldeNor;
using Sync.Messaging.Messages.Request;
using Sync.Node;
using Sync.Node.ExtensionMethods;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;
    /// <summary>
    /// Implementation of the IReplica for the client (sending) side of the sync
    /// </summary>
    public class ClientRemoteReplica : Sync.Replica.RemoteReplica, IClientRemoteReplica
    {
        private readonly IIgnoreFilter _ignoreFilter;
        private readonly IProgressProvider _progressProvider;

        /// <summary>
        /// Creates a new instance of the ClientRemoteReplica class
        /// </summary>
        /// <param name="pClient">ISyncClient object to communcate with the server side</param>
        /// <param name="pLocalReplica">Client side local replica</param>
        /// <param name="pWorkspaceName">Name of the workspace to work with</param>
        public ClientRemoteReplica(ISyncClient pClient, IClientLocalReplica pLocalReplica, string pWorkspaceName, IIgnoreFilter ignoreFilter) : base(pClient, pLocalReplica, pWorkspaceName)
        {
            _progressProvider = pLocalReplica.ProgressProvider;
            _ignoreFilter = ignoreFilter;
        }

        /// <summary>
        /// Creates a new instance of the ClientRemoteReplica class by passing SyncID to use
        /// </summary>
        /// <param name="pClient">ISyncClient object to communcate with the server side</param>
        /// <param name="pLocalReplica">Client side local replica</param>
        /// <param name="pWorkspaceName">Name of the workspace to work with</param>
        /// <param name="syncID">Log ID of the last successfull syncronization</param>
        internal ClientRemoteReplica(ISyncClient pClient, IClientLocalReplica pLocalReplica, string pWorkspaceName, IIgnoreFilter ignoreFilter, Guid syncID) : base(pClient, pLocalReplica, pWorkspaceName, syncID)
        {
            _progressProvider = pLocalReplica.ProgressProvider;
            _ignoreFilter = ignoreFilter;
        }

        /// <summary>
        /// Returns new events that has occured on node since last sync
        /// </summary>
        /// <returns>A List of Event</returns>
        public List<Event> GetNewEvents()
        {            
            // Blocks the calling thread until the server answers, and the shared sync cancellation
            // token can abort the wait.
            Sync.Messaging.Messages.Response.GetNewEvents response = Client.Request<Sync.Messaging.Messages.Response.GetNewEvents>(new Sync.Messaging.Messages.Request.GetNewEvents(SyncID, WorkspaceName), SyncCancellationToken).GetAwaiter().GetResult();

            var events = response.Events;

            if (_ignoreFilter != null)
            {
                // Drops events whose path the ignore filter rejects; with no filter, every event
                // the server returned is passed through.
                events = _ignoreFilter.Filter(events, (e) => e.Path, FilterMode.Default).ToList();
            }

            return events;
        }

        /// <summary>
        /// Gets multiple nodes at once from the remote replica
        /// </summary>
        /// <param name="pPaths">List of paths to request nodes for</param>
        /// <param name="foundNodes">List where found nodes should be placed</param>
        /// <param name="errorsOnNodePaths">Dictionary of paths and error codes to place errors in</param>
        public override void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths)
        {
            // The request carries only relative paths, in the same order as pPaths, so the reply
            // is read back by position.
            List<string> relatives = pPaths.Select(p => p.Relative).ToList();

            Sync.Messaging.Messages.Response.GetNodes gnmr = Client.Request<Sync.Messaging.Messages.Response.GetNodes>(new Sync.Messaging.Messages.Request.GetNodes(SyncID, relatives, WorkspaceName), SyncCancellationToken).GetAwaiter().GetResult();

            var jsonInfoList = gnmr.Nodes;

            List<JsonNodeInfo> nodeInfos = new List<JsonNodeInfo>();
            errorsOnNodePaths = new Dictionary<IPath, ResponseCode>();

            // Loops over the requested paths rather than the reply. A shorter reply or a null
            // entry marks that path NODE_NOT_FOUND_IN_REMOTE_REPLICA. For example, 3 paths and 2
            // returned nodes give 2 nodes and 1 error for the third path.
            for (int i = 0; i < pPaths.Count; i++)
            {
                // If number of returned nodes goes out of range OR the returned node in this position is null
                // then set the error code in the dictionairy indexed by the path asked for in this index 
                if (i >= jsonInfoList.Count || jsonInfoList[i] == null)
                {
                    errorsOnNodePaths[pPaths[i]] = ResponseCode.NODE_NOT_FOUND_IN_REMOTE_REPLICA;
                }
                // Else everythig has gone smoothly and the ndoe is found. Add it to the node list
                else
                {
                    nodeInfos.Add(jsonInfoList[i]);
                }
            }

            // Filtering runs after the error pass, so an ignored path that was found shows up in
            // neither foundNodes nor errorsOnNodePaths.
            if (_ignoreFilter != null)
            {
                nodeInfos = _ignoreFilter.Filter(nodeInfos, (e) => e.Path, FilterMode.Default).ToList();
            }

            // return the found nodes
            foundNodes = nodeInfos.Select(n => n.ToNodeInfo(localReplica.Root.Root)).ToList();
        }
        public override List<INodeInfo> GetChildNodes(IPath pPath)
        {
            var response = Client.Request<Sync.Messaging.Messages.Response.GetNodes>(new Sync.Messaging.Request.GetChildNodes(SyncID, new List<string>() { pPath.Relative }, WorkspaceName), SyncCancellationToken).GetAwaiter().GetResult();

            var nodes = response.Nodes;

            // FilterMode.Children is used here because the results are children of pPath rather
            // than the requested paths themselves.
            if (_ignoreFilter != null)
            {
                nodes = _ignoreFilter.Filter(nodes, (e) => e.Path, FilterMode.Children).ToList();
            }
            return nodes.Select(n => n.ToNodeInfo(localReplica.Root.Root)).ToList();
        }

        public override List<INodeInfo> GetChildNodes(List<IPath> pPaths)
        {
            List<string> relatives = pPaths.Select(p => p.Relative).ToList();
            var request = new Sync.Messaging.Request.GetChildNodes(SyncID, relatives, WorkspaceName);
            
            var response = Client.Request<Sync.Messaging.Messages.Response.GetNodes>(request, SyncCancellationToken).GetAwaiter().GetResult();
            
            var nodes = response.Nodes;

            if (_ignoreFilter != null)
            {
                nodes = _ignoreFilter.Filter(nodes, (e) => e.Path, FilterMode.Children).ToList();
            }
            return nodes.Select(n => n.ToNodeInfo(localReplica.Root.Root)).ToList();
        }

        /// <summary>
        /// Resuming a partial download is refused when the file is not known locally. Otherwise it
        /// is allowed only if the local last-write time, in Unix time, is earlier than the creation
        /// time of the temporary file.
        /// </summary>
        public override bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime creationTimeUtc)
        {
            bool isLocalFileNodeInCache = TryGetFileNode(pFileNode.Path, out IFileNode localFile);

            if (!isLocalFileNodeInCache)
            {
                return false;
            }
            else
            {
                return (localFile.LastWriteTimeUtc < creationTimeUtc.DateTimeToUnixTime());
            }
        }

        public void SetGetEventsConfirmation()
        {
            // Blocks until the server acknowledges the confirmation for this SyncID.
            Client.Request<ACK>(new SetGetEventsConfirmation(SyncID), SyncCancellationToken).Wait();
        }

        public override Task<byte[]> GetFile(IFileNode pNode, long pStartByte, long pEndByte, long pProcessedBytes)
        {
            // Wraps the base download so the progress provider can report progress for this node
            // and sync.
            return _progressProvider.GetDownloadMonitoredFile(base.GetFile, pNode, SyncID, pStartByte, pEndByte, pProcessedBytes);
        }
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            // Cancellation is confirmed at once, with no extra cleanup on the client side.
            confirmCancel.Confirm();
        }
    }
}
