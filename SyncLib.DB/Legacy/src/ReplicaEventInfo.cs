/*
 * Event info that adds a sync path type, with each constructor passing straight to the base. The
 * parameterless constructor produces a file data-update event with an empty path.
 */
using SyncLib.DB.Models.Info;

namespace SyncLib.DB
{
    public class ReplicaEventInfo : EventInfo, IReplicaEventInfo
    {
        public ReplicaEventInfo(string path, EventType eventType, IO.NodeType nodeType) : base(path, eventType, nodeType)
        {

        }

        public ReplicaEventInfo(IO.Path.IPath path, EventType eventType, IO.NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        public ReplicaEventInfo() : base("", EventType.DataUpdated, IO.NodeType.File)
        {
        }

        public ReplicaEventInfo(IEventInfo info) : base(info)
        {
        }

        public SyncPathType SyncType { get; set; }

    }
}
