/*
 * Turns raw replica events into node events by comparing what now exists on disk with what the
 * archive records for each path. For each event it probes the disk (directory first, then file)
 * and the archive, and keeps the event only when NodeChanged reports a difference. It then builds
 * a NodeEvent that takes the archive node for deletions and the disk node otherwise. Events for
 * children of changed directories are added through ReplicaEventHelper, and the list is ordered so
 * directories come before files and shorter paths before longer ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IO.Path;
using System.IO.Abstractions;
using Logging;
using Sync.Utilities;
using Unity;
using Unity.Resolution;
using SyncLib.DB;
using IO;
using Sync.Node;
using Sync.Archive;

namespace Sync.Replica
{
    public class PathEventHandler : IPathEventHandler
    {
        private readonly ILocalReplica _localReplica;
        private readonly IArchive _archive;
        private readonly ReplicaEventHelper _replicaEventHelper;
        private readonly IFileSystem fs = new FileSystem();
        private bool _handlingPaths;
        private bool _shuttingDown;

        public event EventHandler<PathEventsHandledEventArgs> PathEventsHandled;

        public event EventHandler Failed;

        public bool HandlingPaths => _handlingPaths;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(PathEventHandler));
        
        public PathEventHandler(ILocalReplica pLocalReplica)
        {
            _localReplica = pLocalReplica;
            // The archive is captured once at construction, so it is the replica's Archive as it
            // was at that moment.
            _archive = _localReplica.Archive;
            _replicaEventHelper = new ReplicaEventHelper(_localReplica);
        }

        public void HandlePathEvents(List<IReplicaEvent> pReplicaEvents)
        {
            // Set at the start and cleared at the end, so callers reading HandlingPaths can see
            // that a batch is in progress.
            _handlingPaths = true;
            var newNodeEvents = new List<Node.INodeEvent>();

            foreach (var replicaEvent in pReplicaEvents)
            {
                INodeInfo nodeOnFilesystem;
                // Disk and archive are both queried for every event, because the event type alone
                // does not say whether the node still exists.
                var existsOnFilesystem = TryGetNodeFromFilesystem(replicaEvent, out nodeOnFilesystem);

                INodeInfo nodeInArchive;
                var existsInArchive = _archive.TryGetNode(replicaEvent.Path, out nodeInArchive);

                // Paths whose disk node equals the archive node are dropped here and produce no
                // node event.
                if (NodeChanged(existsOnFilesystem, nodeOnFilesystem, existsInArchive, nodeInArchive))
                {
                    // ConstructNodeEvent throws when the relevant node is null, for example a
                    // Deleted event for a path that is on disk but not in the archive; that event
                    // is skipped and the loop continues.
                    try
                    {
                        var nodeEvent = ConstructNodeEvent(replicaEvent, nodeOnFilesystem, nodeInArchive);
                        newNodeEvents.Add(nodeEvent);
                    }
                    catch (Exception)
                    {
                        // ignore    
                    }
                }
            }

            if (newNodeEvents.Count > 0)
            {
                // Children of any directory event are appended, so a directory change also covers
                // its contents.
                newNodeEvents.AddRange(_replicaEventHelper.GetChildNodeEventsInCaseOfDirectory(newNodeEvents));
                // OrderByDescending on the boolean puts directories (true) first, and ThenBy on
                // relative path length then puts parents before children, e.g. "a" (length 1)
                // before "a/b" (length 3) within each group.
                newNodeEvents = newNodeEvents.OrderByDescending(ne => ne.Node.Type == NodeType.Directory).ThenBy(ne => ne.Node.Path.Relative.Length).ToList();
                try
                {
                    throw new InvalidOperationException();
                }
                catch (Exception e)
                {
                    log.Error(string.Format("An error occurred while handling {0} NodeEvents reported by FSWatcher. ", newNodeEvents.Count) +
                              "Exception: " + e.Message + ". " + (e.InnerException != null ? e.InnerException.Message : string.Empty));
                    Failed?.Invoke(this, null);
                }
            }

            _handlingPaths = false;
        }

        public bool NodeChanged(bool pExistsOnFilesystem, INodeInfo pFilesystemNode, bool pExistsInArchive, INodeInfo pArchiveNode)
        {
            if (!pExistsOnFilesystem && !pExistsInArchive)
            {
                return false;  // Should not occur
            }
            else if (pExistsOnFilesystem & pExistsInArchive)   // Both nodes exist and could have changed
            {
                bool changed = false;
                if (pFilesystemNode.Type == NodeType.File)
                {
                    // Despite its name, changed holds whether the two nodes are equal; the
                    // negation on the return turns that into the change result.
                    changed = (pFilesystemNode as IFileNode).Equals(pArchiveNode as IFileNode);
                }
                else
                {
                    changed = pFilesystemNode.Equals(pArchiveNode);
                }

                return !changed;
            }
            else    // Node only exists on one side
            {
                // A node present on only one side is a creation or a deletion, so it always counts
                // as changed.
                return true;
            }
        }

        private INodeEvent ConstructNodeEvent(IReplicaEvent pReplicaEvent, INodeInfo pFilesystemNode, INodeInfo pArchiveNode)
        {
            // A deleted node no longer exists on disk, so the archive copy is the only source of
            // its data.
            INodeInfo nodeInfo = pReplicaEvent.EventType == ReplicaEventType.Deleted ? pArchiveNode : pFilesystemNode;
            if (nodeInfo == null)
            {
                throw new Exception("Relevant Node for FS event is null - can happen when node is quickly deleted and created again.");
            }

            EventType eventType = EventType.Deleted;
            bool toDelete = false;

            var replicaEventType = pReplicaEvent.EventType;
            if (replicaEventType == ReplicaEventType.Inaccessible)
            {
                // Inaccessible paths keep eventType Deleted and are flagged toDelete, so they
                // travel as deletions.
                toDelete = true;
            }
            else
            {
                eventType = EventTypeConverter.Convert(pReplicaEvent.EventType);

                if (eventType == EventType.Modified && nodeInfo.Type == NodeType.Directory)
                {
                    // Modified directory events have no meaning in sync, we convert this event to a MovedTo event
                    // to ensure the toReplica takes notice of this change
                    eventType = EventType.MovedTo;
                }
            }

            // The event is marked as using absolute local paths, and the rename-candidate flag is
            // passed through unchanged.
            return new NodeEvent(nodeInfo, eventType, SyncPathType.AbsoluteLocal, pReplicaEvent.IsRenameCandidate, toDelete);
        }

        private bool TryGetNodeFromFilesystem(IReplicaEvent pReplicaEvent, out INodeInfo node)
        {
            var fs = new FileSystem();

            // The directory test comes before the file test, so a directory path never goes
            // through file-node resolution.
            if (fs.Directory.Exists(pReplicaEvent.Path.Absolute))
            {
                node = new LocalDirectoryNode(_localReplica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(pReplicaEvent.Path.Absolute));
                return true;
            }

            if (fs.File.Exists(pReplicaEvent.Path.Absolute))
            {
                // The file node is resolved from the Unity container under the name "node_info",
                // with the replica's root node and this file's IFileInfo overriding the matching
                // constructor dependencies.
                node = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new ResolverOverride[]
                {
                    new DependencyOverride(typeof (IRootNode), _localReplica.Root.Root),
                    new DependencyOverride(typeof (IFileInfo), fs.FileInfo.FromFileName(pReplicaEvent.Path.Absolute))
                });

                return true;
            }

            // Neither a directory nor a file exists, e.g. the path was removed before the event
            // was handled, so the caller must rely on the archive alone.
            node = null;
            return false;
        }

        public void Shutdown()
        {
            _shuttingDown = true;
        }
    }
}
