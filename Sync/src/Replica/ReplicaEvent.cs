/*
 * Describes one change to sync: a path, an event type, a node type (File unless set) and a sync
 * path type (Light unless set), plus a rename flag. Constructors take an existing IPath, or a root
 * plus an absolute or relative path built by the rootless path factory.
 */
using System;
using IO;
using IO.Path;
using Sync.Node;
using System.IO.Abstractions;
using Logging;
using Messaging;
using Messaging.Enum;
using SyncLib.DB;
using System.IO;
using Sync.Utilities;
using Sync.Messaging.Enum;
using System.Collections.Concurrent;
using IPath = IO.Path.IPath;
namespace Sync.Replica
{
    public class ReplicaEvent : IReplicaEvent
    {
        public IPath Path { get; }
        public ReplicaEventType EventType { get; set; }
        public bool IsRenameCandidate { get; set; }
        public SyncPathType SyncPathType { get; set; } = SyncPathType.Light;
        public NodeType NodeType { get; set; } = NodeType.File;



        public ReplicaEvent(IPath path, ReplicaEventType pType)
        {
            Path = path;
            EventType = pType;
        }
        /// <summary>
        /// ReplicaEventPathOptimizer calls this with a directory as root and an empty path to mean
        /// a full sync of that directory, or with both empty to mean a full sync of everything.
        /// </summary>
        public ReplicaEvent(string root, string absolutePath, ReplicaEventType pType)
        {
            Path = GlobalPathFactory.GetRootless().CreateFromAbsolutePath(root, absolutePath);
            EventType = pType;
        }

        /// <summary>
        /// Chains to the two-argument constructor to set Path, then overrides the node type and
        /// sync path type defaults.
        /// </summary>
        public ReplicaEvent(IPath path, ReplicaEventType pType, SyncPathType pPathtype, NodeType pNodeType) : this(path, pType)
        {
            NodeType = pNodeType;
            SyncPathType = pPathtype;
            EventType = pType;
        }
        public ReplicaEvent(string root, string relativePath, ReplicaEventType pType, SyncPathType pPathtype, NodeType pNodeType)
        {
            Path = GlobalPathFactory.GetRootless().CreateFromRelativePath(root, relativePath);
            NodeType = pNodeType;
            SyncPathType = pPathtype;
            EventType = pType;
        }
        /// <summary>
        /// Always produces a Light FullSync event for the given node.
        /// </summary>
        public ReplicaEvent(string root, string absolutePath, NodeType pNodeType)
        {
            Path = GlobalPathFactory.GetRootless().CreateFromAbsolutePath(root, absolutePath);
            NodeType = pNodeType;
            SyncPathType = SyncPathType.Light;
            EventType = ReplicaEventType.FullSync;
        }


        /// <summary>
        /// Formats the path, event type, node type and sync path type on one line for logging.
        /// </summary>
        public override string ToString()
        {
            return String.Format("REPLICA EVENT => [Path:{0}] [EventType:{1}] [Nodetype:{2}] SyncType[:{3}]", Path.ToString(), EventType, NodeType, SyncPathType);
        }
    }
}
