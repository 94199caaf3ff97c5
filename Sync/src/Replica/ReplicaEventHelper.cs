/*
 * Expands directory-level change events into events for every file and subdirectory beneath them.
 * Children are read from the live filesystem when a directory exists or is not deleted, and from
 * the replica's archived node tree when it is gone. The same expansion is offered for two event
 * models, IReplicaEvent and INodeEvent, through recursive depth-first walks that list each
 * subdirectory's descendants right after it. It also maps replica event types to EventType and
 * decides whether a path is a file or a directory, consulting processed events, the disk and the
 * archive in an order that depends on whether the event is a deletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Logging;
using Sync.Node;
using SyncLib.DB;
using SyncLib.DB.Models;
using Unity;
using Unity.Resolution;
using Sync.Utilities;
using IO;

namespace Sync.Replica
{
    public class ReplicaEventHelper
    {
        #region Props

        /// <summary>
        /// Defaults to the real filesystem; the two-argument constructor swaps it, and every disk
        /// lookup here goes through it except the DirectoryInfo built when listing directory nodes.
        /// </summary>
        public IFileSystem Filesystem { get; set; } = new FileSystem();

        /// <summary>
        /// Supplies the root paths that children are measured against and the archive queried by
        /// TryGetNode and GetChildNodes.
        /// </summary>
        private readonly ILocalReplica _Replica;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ReplicaEventHelper));

        #endregion

        #region Constructor

        public ReplicaEventHelper(ILocalReplica replica)
        {
            _Replica = replica;
        }

        public ReplicaEventHelper(ILocalReplica replica, IFileSystem fs) : this(replica)
        {
            Filesystem = fs;
        }

        #endregion

        #region Helper Methods

        #region Events Methods

        /**
        * @brief Wrapper to fetch all events including child events
        * 
        * @param IReplicaEvent queue 
        * @return List < IReplicaEvent > 
        */
        public List<IReplicaEvent> GetChildEventsInCaseOfDirectoryRename(List<IReplicaEvent> events)
        {
            // Passed only to satisfy the ref parameter; together with the empty dictionary, this
            // means the type comes solely from the disk or the archive.
            bool DUMMY = false;
            var newEvents = new List<IReplicaEvent>();
            foreach (var evnt in events)
            {
                // DetermineNodeType throws when a path is neither on disk nor in the archive, and
                // such events are skipped. On success the type is stored on the caller's event, so
                // the input list is changed as a side effect.
                try
                {
                    evnt.NodeType = this.DetermineNodeType(evnt, new Dictionary<string, Event>(), ref DUMMY);
                }
                catch (Exception)
                {
                    continue;
                }

                // Only renamed directories expand, and the result holds their children alone, not
                // the input events themselves.
                if (evnt.IsRenameCandidate && evnt.NodeType == NodeType.Directory)
                {
                    // A directory still on disk is treated as a rename destination whose contents
                    // are new; a missing one is a rename source whose archived contents are
                    // reported deleted.
                    if (Filesystem.Directory.Exists(evnt.Path.Absolute))
                    {
                        newEvents.AddRange(this.GetDirectoryNewEventsFromFilesystem(evnt));
                    }
                    else
                    {
                        newEvents.AddRange(this.GetDirectoryDeleteEventsFromArchive(evnt));
                    }
                }
            }
            return newEvents;
        }

        /// <summary>
        /// Expands every directory event, not just renames: non-deleted directories yield New
        /// events from disk and deleted ones yield Deleted events from the archive, and only
        /// children are returned. The grouping below keeps the first event for each relative path,
        /// so when the input holds both a directory and one of its subdirectories, their shared
        /// descendants appear once.
        /// </summary>
        public List<INodeEvent> GetChildNodeEventsInCaseOfDirectory(List<INodeEvent> pNodeEvents)
        {
            var newEvents = new List<INodeEvent>();
            foreach (var evnt in pNodeEvents)
            {
                if (evnt.Node.Type == NodeType.Directory)
                {
                    if (evnt.EventType != EventType.Deleted)
                    {
                        newEvents.AddRange(this.GetDirectoryNewNodeEventsFromFilesystem(evnt));
                    }
                    else
                    {
                        newEvents.AddRange(this.GetDirectoryDeleteNodeEventsFromArchive(evnt));
                    }
                }
            }

            // Remove duplicates with the same path
            newEvents = newEvents.GroupBy(n => n.Node.Path.Relative).Select(g => g.First()).ToList();

            return newEvents;
        }

        public List<IReplicaEvent> GetDirectoryNewEventsFromFilesystem(IReplicaEvent pReplicaEvent)
        {
            var newEvents = this.FindChildrenOnFilesystem(pReplicaEvent);
            // Aggregate throws on an empty sequence, so this count check must guard the log line.
            if (newEvents.Count > 0)
            {
                log.Debug($"[EVENT HELPER][RENAME][NEW] Evets " +
                          $"{newEvents.Count}\r\n{newEvents.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b)}");
            }

            return newEvents;
        }

        public List<INodeEvent> GetDirectoryNewNodeEventsFromFilesystem(INodeEvent pNodeEvent)
        {
            var newEvents = this.FindNodeEventChildrenOnFilesystem(pNodeEvent);
            if (newEvents.Count > 0)
            {
                log.Debug($"[EVENT HELPER][RENAME][NEW] Evets " +
                          $"{newEvents.Count}\r\n{newEvents.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b)}");
            }

            return newEvents;
        }

        /// <summary>
        /// Walks the event's directory depth-first: each subdirectory event is followed by its own
        /// descendants, and then the files of the current directory are added. Any exception, for
        /// example a directory removed during the walk, is logged at debug level and the events
        /// gathered so far are returned. Because each recursive call catches its own errors, one
        /// unreadable subtree does not drop its siblings.
        /// </summary>
        public List<IReplicaEvent> FindChildrenOnFilesystem(IReplicaEvent pReplicaEvent)
        {
            var events = new List<IReplicaEvent>();
            try
            {
                foreach (var file in Filesystem.Directory.GetDirectories(pReplicaEvent.Path.Absolute))
                {
                    var path = file.Substring(Filesystem.Path.GetPathRoot(file).Length);
                    path = path.TrimStart('/', '\\');
                    var replicabasepath = this._Replica.Root.Path.Absolute.TrimStart('/', '\\');
                    if (path.StartsWith(replicabasepath, StringComparison.Ordinal))
                    {
                        path = path.Replace(replicabasepath, "");
                    }

                    // Path is relative to replica
                    path = path.TrimStart('/', '\\');

                    // The type is fixed to Directory because the path came from GetDirectories;
                    // the event takes the replica root and the absolute child path.
                    var evnt = new ReplicaEvent(_Replica.Root.Path.Absolute, file, NodeType.Directory);
                    events.Add(evnt);
                    events.AddRange(this.FindChildrenOnFilesystem(evnt));
                }

                foreach (var file in Filesystem.Directory.GetFiles(pReplicaEvent.Path.Absolute))
                {
                    var path = file.Substring(Filesystem.Path.GetPathRoot(file).Length);
                    path = path.TrimStart('/', '\\');
                    var replicabasepath = this._Replica.Root.Path.Absolute.TrimStart('/', '\\');
                    if (path.StartsWith(replicabasepath, StringComparison.Ordinal))
                    {
                        path = path.Replace(replicabasepath, "");
                    }

                    // Path is relative to replica
                    path = path.TrimStart('/', '\\');

                    var evnt = new ReplicaEvent(this._Replica.Root.Path.Absolute, file, NodeType.File);
                    events.Add(evnt);
                }

                return events;
            }
            catch (Exception ex)
            {
                log.Debug("FindChildrenOnFilesystem Failed", ex);
                return events;
            }
        }

        /// <summary>
        /// Mirrors FindChildrenOnFilesystem for node events: every child found on disk becomes a
        /// New event, with subdirectories wrapped directly in LocalDirectoryNode and files resolved
        /// from the Unity container.
        /// </summary>
        public List<INodeEvent> FindNodeEventChildrenOnFilesystem(INodeEvent pNodeEvent)
        {
            var events = new List<INodeEvent>();
            try
            {
                foreach (var dir in Filesystem.Directory.GetDirectories(pNodeEvent.Node.Path.Absolute))
                {
                    var path = dir.Substring(Filesystem.Path.GetPathRoot(dir).Length);
                    path = path.TrimStart('/', '\\');
                    var replicabasepath = this._Replica.Root.Path.Absolute.TrimStart('/', '\\');
                    if (path.StartsWith(replicabasepath, StringComparison.Ordinal))
                    {
                        path = path.Replace(replicabasepath, "");
                    }

                    // Path is relative to replica
                    path = path.TrimStart('/', '\\');

                    // This DirectoryInfo comes from a new real FileSystem rather than the
                    // Filesystem property, so an injected filesystem affects the listing but not
                    // the directory node built here.
                    var node = new LocalDirectoryNode(_Replica.Root.Root,
                        new System.IO.Abstractions.FileSystem().DirectoryInfo.FromDirectoryName(dir));
                    if (node != null)
                    {
                        var evnt = new NodeEvent(node, EventType.New, SyncPathType.FILE);
                        events.Add(evnt);
                        events.AddRange(this.FindNodeEventChildrenOnFilesystem(evnt));
                    }
                }

                foreach (var file in Filesystem.Directory.GetFiles(pNodeEvent.Node.Path.Absolute))
                {
                    var path = file.Substring(Filesystem.Path.GetPathRoot(file).Length);
                    path = path.TrimStart('/', '\\');
                    var replicabasepath = this._Replica.Root.Path.Absolute.TrimStart('/', '\\');
                    if (path.StartsWith(replicabasepath, StringComparison.Ordinal))
                    {
                        path = path.Replace(replicabasepath, "");
                    }

                    // Path is relative to replica
                    path = path.TrimStart('/', '\\');

                    // Resolves the named "node_info" registration, overriding its IRootNode and
                    // IFileInfo dependencies with this replica's root and the file's info.
                    var node = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                        new DependencyOverride(typeof(IRootNode), _Replica.Root.Root),
                        new DependencyOverride(typeof(IFileInfo), Filesystem.FileInfo.FromFileName(file)));
                    if (node != null)
                    {
                        var evnt = new NodeEvent(node, EventType.New, SyncPathType.FILE);
                        events.Add(evnt);
                    }
                }

                return events;
            }
            catch (Exception ex)
            {
                log.Debug("FindNodeEventChildrenOnFilesystem Failed", ex);
                return events;
            }
        }

        public List<IReplicaEvent> GetDirectoryDeleteEventsFromArchive(IReplicaEvent evnt)
        {
            var newEvents = this.FindChildrenInArchive(evnt);
            if (newEvents.Count > 0)
            {
                log.Debug($"[EVENT HELPER][RENAME][DELETE] Evets " +
                          $"{newEvents.Count}\r\n{newEvents.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b)}");
            }

            return newEvents;
        }

        public List<INodeEvent> GetDirectoryDeleteNodeEventsFromArchive(INodeEvent pNodeEvent)
        {
            var newEvents = this.FindNodeEventChildrenInArchive(pNodeEvent);
            if (newEvents.Count > 0)
            {
                log.Debug($"[EVENT HELPER][RENAME][DELETE] Evets " +
                          $"{newEvents.Count}\r\n{newEvents.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b)}");
            }

            return newEvents;
        }

        /// <summary>
        /// Builds Deleted events from the archived child nodes of the event's path instead of from
        /// the disk, and addresses children by relative path, unlike the filesystem walk. Nodes
        /// that are neither files nor directories are ignored, and failures from GetChildNodes are
        /// not caught.
        /// </summary>
        public List<IReplicaEvent> FindChildrenInArchive(IReplicaEvent evnt)
        {
            var events = new List<IReplicaEvent>();
            var nodes = this._Replica.GetChildNodes(evnt.Path);

            foreach (var node in nodes)
            {
                if (node.Type == NodeType.Directory)
                {
                    var path = node.Path.Absolute.Substring(Filesystem.Path.GetPathRoot(node.Path.Absolute).Length);
                    path = path.TrimStart('/', '\\');
                    var replicabasepath = this._Replica.Root.Path.Absolute.TrimStart('/', '\\');
                    if (path.StartsWith(replicabasepath, StringComparison.Ordinal))
                    {
                        path = path.Replace(replicabasepath, "");
                    }

                    // Path is relative to replica
                    path = path.TrimStart('/', '\\');
                    
                    // The child event is created with NodeType.Directory, and the recursion then
                    // looks up archived children by that child's path.
                    var subEvent = new ReplicaEvent(_Replica.Root.Path.Absolute, node.Path.Relative, ReplicaEventType.Deleted,
                        SyncPathType.FILE, NodeType.Directory);
                    events.Add(subEvent);
                    events.AddRange(this.FindChildrenInArchive(subEvent));
                }
                if (node.Type == NodeType.File)
                {
                    var path = node.Path.Absolute.Substring(Filesystem.Path.GetPathRoot(node.Path.Absolute).Length);
                    path = path.TrimStart('/', '\\');
                    var replicabasepath = this._Replica.Root.Path.Absolute.TrimStart('/', '\\');
                    if (path.StartsWith(replicabasepath, StringComparison.Ordinal))
                    {
                        path = path.Replace(replicabasepath, "");
                    }
                    // Path is relative to replica
                    path = path.TrimStart('/', '\\');
                    events.Add(new ReplicaEvent(_Replica.Root.Path.Absolute, node.Path.Relative, ReplicaEventType.Deleted, SyncPathType.FILE, NodeType.File));
                }
            }

            return events;
        }

        /// <summary>
        /// Reuses the archived node objects themselves in Deleted node events, recursing into
        /// directories depth-first in the same way as the filesystem walk.
        /// </summary>
        public List<INodeEvent> FindNodeEventChildrenInArchive(INodeEvent pNodeEvent)
        {
            var events = new List<INodeEvent>();
            var nodes = this._Replica.GetChildNodes(pNodeEvent.Node.Path);

            foreach (var node in nodes)
            {
                if (node.Type == NodeType.Directory)
                {
                    var subEvent = new NodeEvent(node, EventType.Deleted, SyncPathType.FILE);
                    events.Add(subEvent);
                    events.AddRange(this.FindNodeEventChildrenInArchive(subEvent));
                }
                if (node.Type == NodeType.File)
                {
                    events.Add(new NodeEvent(node, EventType.Deleted, SyncPathType.FILE));
                }
            }

            return events;
        }

        public EventType DetermineEventType(IReplicaEvent pReplicaEvent)
        {
            switch (pReplicaEvent.EventType)
            {
                case ReplicaEventType.Deleted:
                    return EventType.Deleted;
                case ReplicaEventType.New:
                    return EventType.New;
                case ReplicaEventType.DataUpdated:
                    return EventType.DataUpdated;
                // Any replica event type other than these three throws.
                default:
                    throw new Exception("Could not determine the Event Type of the filesystem event");
            }
        }

        /// <summary>
        /// Resolves the node type in an order set by the event. Cookie events keep their own
        /// NodeType. Deletions skip the disk, where the path is gone, and check processed events
        /// and then the archive. Other events check the disk, directory before file, and only then
        /// fall back to processed events and the archive. For example, a New event whose file was
        /// removed before processing fails both disk checks, sets notFound, and takes its type from
        /// the archive if the archive holds that path. Paths that cannot be resolved throw.
        /// </summary>
        public NodeType DetermineNodeType(IReplicaEvent pReplicaEvent, Dictionary<string, Event> pProccessedEvents, ref bool notFound)
        {
            if (pReplicaEvent.SyncPathType == SyncPathType.COOKIE)
            {
                return pReplicaEvent.NodeType;
            }

            if (pReplicaEvent.EventType == ReplicaEventType.Deleted)
            {
                // Processed events come before the archive, so a type recorded earlier in the same
                // batch wins over stored history.
                if (pProccessedEvents.ContainsKey(pReplicaEvent.Path.Relative))
                {
                    return pProccessedEvents[pReplicaEvent.Path.Relative].GetNodeType();
                }
                if (this._Replica.TryGetNode(pReplicaEvent.Path, out var pNode))
                {
                    return pNode.Type;
                }
                else
                {
                    throw new Exception("File with path \"" + pReplicaEvent.Path.Relative + "\" could not be found in archive");
                }
            }
            if (Filesystem.Directory.Exists(pReplicaEvent.Path.Absolute))
            {
                return NodeType.Directory;
            }
            if (Filesystem.File.Exists(pReplicaEvent.Path.Absolute))
            {
                return NodeType.File;
            }
            // This is set before the fallbacks so the caller learns the path is absent from disk
            // even when a type is still found; it is only ever set to true, so callers must
            // initialize it.
            notFound = true;
            if (pProccessedEvents.ContainsKey(pReplicaEvent.Path.Relative))
            {
                return pProccessedEvents[pReplicaEvent.Path.Relative].GetNodeType();
            }
            if (this._Replica.TryGetNode(pReplicaEvent.Path, out var nodeFromArchive))
            {
                return nodeFromArchive.Type;
            }
            throw new Exception("File with path \"" + pReplicaEvent.Path.Relative + "\" could not be found on filesystem");
        }

        #endregion

        #endregion
    }
}
