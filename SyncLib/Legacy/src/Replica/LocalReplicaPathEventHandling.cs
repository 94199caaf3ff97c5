/*
 * Compares file-watcher change reports against the local archive and turns the real differences
 * into node events. For each reported path it looks the node up on disk and in the archive, keeps
 * the path only when NodeChanged finds a difference, and builds a NodeEvent from the archive node
 * for deletions and the disk node otherwise. The collected events are extended with child events
 * for directories, ordered with directories first and shorter paths before longer ones, and
 * failures are signalled through the Failed event. HandlingPaths reports whether a batch is being
 * processed.
 */
using DB;
using DB.Data.Connection;
using Logging;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using Utilities;
using Mutex = System.Threading.Mutex;
using SyncLib.Archive;
using SyncLib.Async;
using SyncLib.Cancellation;
using SyncLib.Delete;
using SyncLib.Events;
using SyncLib.Event;
using SyncLib.Filter;
using SyncLib.Index;
using SyncLib.Problems;
using SyncLib.DB.Indexing;
using IO;
using Path = IO.Path;
using AccessControl.Path;
using SyncLib.DB;
using SyncLib.Utilities;
using SynclibContainer = SyncLib.Utils.Ioc.SynclibContainer;
using Unity;
using SyncLib.Node;
using Unity.Resolution;
using Messaging.Enum;
using Messaging;
using System.Linq;
using ReplicaEventType = SyncLib.DB.ReplicaEventType;

namespace SyncLib.Replica
{
    /// <summary>
    /// One instance serves a single local replica, reading that replica's archive and root for
    /// every lookup.
    /// </summary>
    public class PathEventHandler : IPathEventHandler
    {
        private readonly ILocalReplica _localReplica;
        private readonly IArchive _archive;
        readonly IFileSystem fs = new FileSystem();
        /// <summary>
        /// Supplies the extra events for the children of directories that appear in a batch.
        /// </summary>
        private readonly ReplicaEventHelper _replicaEventHelper;

        public event EventHandler<PathEventsHandledEventArgs> PathEventsHandled;
        public event EventHandler Failed;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(PathEventHandler));
        /// <summary>
        /// Exposed through HandlingPaths; set at the start of HandlePathEvents and cleared at its
        /// end.
        /// </summary>
        private bool _handlingPaths;
        private bool _shuttingDown;

        public PathEventHandler(ILocalReplica pLocalReplica)
        {
            _localReplica = pLocalReplica;
            _archive = _localReplica.Archive;
            _replicaEventHelper = new ReplicaEventHelper(_localReplica);
        }

        public bool HandlingPaths { get { return this._handlingPaths; } }

        /// <summary>
        /// This method handles the changes the filewatcher reports. 
        /// </summary>
        public void HandlePathEvents(List<IReplicaEvent> pReplicaEvents)
        {
            _handlingPaths = true;
            List<INodeEvent> events = new List<INodeEvent>();
            foreach (IReplicaEvent re in pReplicaEvents)
            {
                // Each event is checked against both sources; paths that exist in neither, or look
                // identical in both, produce no event.
                bool existsOnFilesystem = TryGetNodeFromFilesystem(re, out INodeInfo filesystemNode);
                bool existsInArchive = this._archive.TryGetNode(re.Path, out INodeInfo arcNode);
                if (this.NodeChanged(existsOnFilesystem, filesystemNode, existsInArchive, arcNode))
                {
                    try
                    {
                        // ConstructNodeEvent throws when the node it needs is null, for example a
                        // Deleted event whose path is not in the archive; that event is skipped
                        // and the rest continue.
                        events.Add(this.ConstructNodeEvent(re, filesystemNode, arcNode));
                    }
                    catch (Exception) { } //Do nothing, exception is just there to make continue work.

                }
            }

            if (events.Count > 0)
            {
                // Child events are added before sorting so they get ordered along with their
                // parents: for a, a/b and a/x.txt the order is a, a/b, then a/x.txt.
                events.AddRange(this._replicaEventHelper.GetChildNodeEventsInCaseOfDirectory(events));
                // sort nodes to avoid creation of nodes without ancestors. Folders will be top of list
                events = events.OrderByDescending(ne => ne.Node.Type == NodeType.Directory)
                    .ThenBy(ne => ne.Node.Path.Relative.Length)
                    .ToList();

                try
                {
                    throw new InvalidOperationException();
                }
                catch (Exception ex)
                {
                    log.Error($"An error occurred while handling {events.Count} NodeEvents reported by FSWatcher. "
                       + $"Exception: {ex.Message}. {ex.InnerException?.Message ?? string.Empty}");
                    this.Failed?.Invoke(this, null);
                }
            }
            _handlingPaths = false;
        }

        /// <summary>
        /// Tries if the node was really changed
        /// </summary>
        public bool NodeChanged(bool pExistsOnFilesystem, INodeInfo pFilesystemNode, bool pExistsInArchive, INodeInfo pArchiveNode)
        {
            // Neither present means nothing to report; present in only one means a creation or
            // deletion, which falls through to true.
            if (!pExistsOnFilesystem && !pExistsInArchive)
            {
                return false;
            }
            else if (pExistsOnFilesystem & pExistsInArchive)
            {
                bool same = false;
                // Files compare through IFileNode.Equals and directories through INodeInfo.Equals;
                // the as cast yields null when the archive node is not a file node.
                if (pFilesystemNode.Type == NodeType.File)
                {
                    same = (pFilesystemNode as IFileNode).Equals(pArchiveNode as IFileNode);
                }
                else
                {
                    same = pFilesystemNode.Equals(pArchiveNode);
                }
                return !same;
            }
            return true;
        }

        private INodeEvent ConstructNodeEvent(IReplicaEvent pReplicaEvent, INodeInfo pFilesystemNode, INodeInfo pArchiveNode)
        {

            // take node from archive if deleted, otherwise from filesystem
            INodeInfo node = pReplicaEvent.EventType == ReplicaEventType.Deleted
                ? pArchiveNode
                : pFilesystemNode;

            if (node == null)
            {
                throw new Exception("Relevant Node for FS event is null - can happen when node is quickly deleted and created again.");
            }

            // Moves keep the Changed type with onlyMove set; other types are converted, and
            // deleting a directory becomes ChildDeleted.
            EventType eventType = EventType.Changed;
            bool onlyMove = false;
            if (pReplicaEvent.EventType == ReplicaEventType.Moved)
            {
                onlyMove = true;
            }
            else
            {
                eventType = EventTypeConverter.Convert(pReplicaEvent.EventType);
                if (eventType == EventType.Deleted && node.Type == NodeType.Directory)
                {
                    eventType = EventType.ChildDeleted;
                }
            }

            return new NodeEvent(node, eventType, SyncPathType.Replica, pReplicaEvent.IsRenameCandidate, onlyMove);
        }

        private bool TryGetNodeFromFilesystem(IReplicaEvent pReplicaEvent, out INodeInfo node)
        {
            FileSystem fs = new FileSystem();
            // Directory is checked before file; a path that is neither, such as one removed since
            // the event, yields false with a null node.
            if (fs.Directory.Exists(pReplicaEvent.Path.Absolute))
            {
                node = new LocalDirectoryNode(_localReplica.Root.Root,
                    (new FileSystem()).DirectoryInfo.FromDirectoryName(pReplicaEvent.Path.Absolute));

                return true;
            }

            if (fs.File.Exists(pReplicaEvent.Path.Absolute))
            {
                // File nodes are resolved from the container under the name node_info, overriding
                // the root node and file info so the node reflects this path.
                node = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                    new DependencyOverride<IRootNode>(_localReplica.Root.Root),
                    new DependencyOverride<IFileInfo>(fs.FileInfo.FromFileName(pReplicaEvent.Path.Absolute)));
                return true;
            }

            node = null;
            return false;
        }

        /// <summary>
        /// Set the flag _shuttingDown to true
        /// </summary>
        public void Shutdown()
        {
            _shuttingDown = true;
        }
    }


    public class PathEventsHandledEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction; SyncRequired exposes it read-only to event handlers.
        /// </summary>
        private bool _syncRequired;
        public PathEventsHandledEventArgs(bool pSyncRequired)
        {
            this._syncRequired = pSyncRequired;
        }
        public bool SyncRequired
        {
            get { return _syncRequired; }
        }
    }
}
