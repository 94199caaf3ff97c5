using SyncLib.DB.Models.Info;

namespace SyncLib.DB
{
    /// <summary>
    /// Used by the Replicanode.
    /// </summary>
    public class ReplicaEventInfo : EventInfo, IReplicaEventInfo
    {
        /// <summary>
        /// SyncPathType (SyncData,ReceiveData...)
        /// </summary>
        public SyncPathType SyncType { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="path">The Path</param>
        /// <param name="eventType">The EventType</param>
        /// <param name="nodeType">The NodeType(File,Folder)</param>
        public ReplicaEventInfo(string path, EventType eventType, IO.NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="path">The Path</param>
        /// <param name="eventType">The EventType</param>
        /// <param name="nodeType">The NodeType(File,Folder)</param>
        public ReplicaEventInfo(IO.Path.IPath path, EventType eventType, IO.NodeType nodeType) : base(path, eventType, nodeType)
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public ReplicaEventInfo() : base("",EventType.DataUpdated,IO.NodeType.File)
        {

        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="info">The Interface</param>
        public ReplicaEventInfo(IEventInfo info) : base(info)
        {
        }

  
    }
}
