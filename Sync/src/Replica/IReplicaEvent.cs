/*
 * One replica event: a path plus an event type, sync path type, node type and rename-candidate
 * flag.
 */
using IO;
using IO.Path;
using SyncLib.DB;

namespace Sync.Replica
{
    public interface IReplicaEvent
    {
        ReplicaEventType EventType { get; set; }
        /// <summary>
        /// Path has only a getter, while every other property here can be set.
        /// </summary>
        IPath Path { get; }
        SyncPathType SyncPathType { get; set; }
        NodeType NodeType { get; set; }
        bool IsRenameCandidate { get; set; }
    }
}
