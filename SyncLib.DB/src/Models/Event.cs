using System;
using DB.Models;
using SyncLib.DB.Models.Info;
using System.Runtime.Serialization;
using IO;
using IO.Path;

namespace SyncLib.DB.Models
{
    /// <summary>
    /// The Event
    /// </summary>
    [Serializable]
    public class Event : Entity
    {
        /// <summary>
        /// The Path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// NodeType
        /// </summary>
        public string NodeType { get; set; }

        /// <summary>
        /// EventType
        /// </summary>
        public string EventType { get; set; }
        

        /// <summary>
        /// The Parent
        /// </summary>
        public string Parent { get; set; }

        public string PathKey { get; set; }
        
        /// <summary>
        /// Is this event HighPriority
        /// </summary>
        [IgnoreDataMember] public bool IsHighPriority
        {
            // The flag is stored as "True" or "False" text. Any other stored text makes bool.Parse
            // throw, and null throws as well.
            get { return bool.Parse(HighPriority); }
            set { HighPriority = value.ToString(); }
        }

        /// <summary>
        /// Is this event a revert event
        /// </summary>
        [IgnoreDataMember] public bool IsRevertEvent
        {
            get { return bool.Parse(Revert); }
            set { Revert = value.ToString(); }
        }

        /// <summary>
        /// HighPriority
        /// </summary>
        public string HighPriority { get; set; } = bool.FalseString;

        /// <summary>
        /// SyncType
        /// </summary>
        public string SyncType { get; set; } = "";

        /// <summary>
        /// SyncStatus
        /// </summary>
        public string SyncStatus { get; set; } = "";

        /// <summary>
        /// SyncDirection
        /// </summary>
        public string SyncDirection { get; set; } = "";

        /// <summary>
        /// RecursiveMode
        /// </summary>
        public string RecursiveMode { get; set; } = "None";

        /// <summary>
        /// Used by the IndexProcess. Check if this event is a revert event or not
        /// </summary>
        public string Revert { get; set; } = bool.FalseString;

        /// <summary>
        /// Workspace this event is dedicated to
        /// </summary>
        public string WorkspaceName { get; set; } = "";

        /// <summary>
        /// LocationId
        /// </summary>
        public string LocationId { get; set; } = "";


        /// <summary>
        /// Ctor used by the EventRepository
        /// </summary>
        public Event()
        {
        }

        /// <summary>
        /// Ctor(IEventInfo)
        /// </summary>
        public Event(IServerEventInfo pInfo) : this((IEventInfo)pInfo)
        {

            // Repeats the assignment done by the base constructor for server infos; the result is
            // the same.
            WorkspaceName = pInfo.WorkspaceName;
            LocationId = pInfo.LocationID;
        }

        
        /// <summary>
        /// Ctor used by the IndexingProcess
        /// </summary>
        public Event(string path,IClientEventInfo pInfo) : this((IEventInfo)pInfo)
        {
            SyncStatus = pInfo.SyncStatus.ToString();
            SyncDirection = pInfo.SyncDirection.ToString();
            SyncType = pInfo.SyncType.ToString();
            IsHighPriority = pInfo.HighPriority;
            RecursiveMode = pInfo.RecursiveMode.ToString();
            Revert = pInfo.Revert.ToString();
            // The explicit path replaces the one in pInfo, and the key and parent are recomputed
            // from it.
            Path = path;
            PathKey = path.ToLower();
            Parent = PathHelper.GetParent(Path);

        }

        /// <summary>
        /// Ctor used by the IndexingProcess
        /// </summary>
        public Event(IReplicaEventInfo pInfo) : this((IEventInfo)pInfo)
        {
            SyncType = pInfo.SyncType.ToString();
        }

        /// <summary>
        /// Ctor used by the IndexingProcess
        /// </summary>
        public Event(IEventInfo pInfo)
        {
            //used by local host
            if (pInfo is IClientEventInfo)
            {
                var localInfo = pInfo as IClientEventInfo;
                SyncStatus = localInfo.SyncStatus.ToString();
                SyncDirection = localInfo.SyncDirection.ToString();
                SyncType = localInfo.SyncType.ToString();
                IsHighPriority = localInfo.HighPriority;
                RecursiveMode = localInfo.RecursiveMode.ToString();
                Revert = localInfo.Revert.ToString();
            }
            else if (pInfo is IServerEventInfo)
            {//used by VectorClockSync and Host
                var hostInfo = pInfo as IServerEventInfo;
                WorkspaceName = hostInfo.WorkspaceName;
                LocationId = hostInfo.LocationID;
            }
            else if (pInfo is IReplicaEventInfo)
            {
                var replica = pInfo as IReplicaEventInfo;
                SyncType = replica.SyncType.ToString();
            }
            //Set Common Properties
            EventType = pInfo.EventType.ToString();
            NodeType = pInfo.NodeType.ToString();
            Path = pInfo.Path;
            PathKey = pInfo.PathKey;
            // Parent is always derived from Path here rather than copied from pInfo.Parent.
            Parent = PathHelper.GetParent(Path);
        }

        /// <summary>
        /// Use this creation date only when importing event from remote
        /// </summary>
        public DateTime? CreationDstamp { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // Every string field compared here must be non-null, except LocationId, Parent and
            // PathKey, or Equals throws.
            var another = obj as Event;
            var eq = NodeType.Equals(another.NodeType)
                     && EventType.Equals(another.EventType)
                     && Path.Equals(another.Path)
                     && SyncStatus.Equals(another.SyncStatus)
                     && SyncDirection.Equals(another.SyncDirection)
                     && HighPriority.Equals(another.HighPriority)
                     && WorkspaceName.Equals(another.WorkspaceName)
                     && SyncType.Equals(another.SyncType)
                     && Revert.Equals(another.Revert)
                     && RecursiveMode.Equals(another.RecursiveMode)
                     && LocationId == another.LocationId;
            // Parent and PathKey take part only when both sides have them. This means two events
            // that differ only by a null Parent still compare equal.
            if (Parent != null && another.Parent != null)
                eq &= Parent.Equals(another.Parent);
            if(PathKey!=null&&another.PathKey!=null)
                eq &= PathKey.Equals(another.PathKey);

            return eq;
        }

        /// <summary>
        /// Parent and PathKey are left out, as Equals skips them when one side lacks them, so
        /// events that compare equal have equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 ^ NodeType.GetHashCode();
            hash = hash * 23 ^ EventType.GetHashCode();
            hash = hash * 23 ^ Path.GetHashCode();
            hash = hash * 23 ^ SyncStatus.GetHashCode();
            hash = hash * 23 ^ SyncDirection.GetHashCode();
            hash = hash * 23 ^ HighPriority.GetHashCode();
            hash = hash * 23 ^ WorkspaceName.GetHashCode();
            hash = hash * 23 ^ Revert.GetHashCode();
            hash = hash * 23 ^ RecursiveMode.GetHashCode();
            if(LocationId!=null)
                hash = hash * 23 ^ LocationId.GetHashCode();
            return hash;
        }
        
        /// <summary>
        /// Clone
        /// </summary>
        /// <param name="evnt">The event to copy the members to</param>
        public void CloneMembersTo(Event evnt)
        {
            // Revert and CreationDstamp are not copied.
            evnt.Path = Path;
            evnt.PathKey = PathKey;
            evnt.NodeType = NodeType;
            evnt.EventType = EventType;
            evnt.Parent = Parent;
            evnt.HighPriority = HighPriority;
            evnt.SyncType = SyncType;
            evnt.SyncStatus = SyncStatus;
            evnt.SyncDirection = SyncDirection;
            evnt.RecursiveMode = RecursiveMode;
            evnt.WorkspaceName = WorkspaceName;
            evnt.LocationId = LocationId;
        }

        /// <summary>
        /// Get the Nodetype
        /// </summary>
        /// <returns>The NodeType</returns>
        public NodeType GetNodeType()
        {
            // Parses the stored name, so it works only for text written by the matching setter or
            // by an enum ToString.
            return (NodeType)System.Enum.Parse(typeof(NodeType), NodeType);
        }

        /// <summary>
        /// Get Eventtype for Observer
        /// </summary>
        /// <returns>The EventType</returns>
        public SyncLib.DB.EventType GetEventType()
        {
            return (SyncLib.DB.EventType)System.Enum.Parse(typeof(SyncLib.DB.EventType),EventType);
        }

        /// <summary>
        /// Get Synctype for Observer
        /// </summary>
        /// <returns>The SyncPathType</returns>
        public SyncLib.DB.SyncPathType GetSyncType()
        {
            return (SyncLib.DB.SyncPathType)System.Enum.Parse(typeof(SyncLib.DB.SyncPathType), SyncType);
        }

        /// <summary>
        /// Get SyncStatus
        /// </summary>
        /// <returns>The SyncStatus</returns>
        public SyncLib.DB.SyncStatus GetSyncStatus()
        {
            // An empty status reads as ToSync. The other getters have no such default and throw on
            // empty text.
            if(string.IsNullOrEmpty(SyncStatus))
                return SyncLib.DB.SyncStatus.ToSync;
            return (SyncLib.DB.SyncStatus)System.Enum.Parse(typeof(SyncLib.DB.SyncStatus), SyncStatus);
        }

        /// <summary>
        /// Get SyncDirection
        /// </summary>
        /// <returns>The SyncDirection</returns>
        public SyncLib.DB.SyncDirection GetSyncDirection()
        {
            return (SyncDirection)System.Enum.Parse(typeof(SyncDirection), SyncDirection);
        }

        /// <summary>
        /// Get RecursiveMode
        /// </summary>
        /// <returns>The RecursiveMode</returns>
        public SyncLib.DB.RecursiveMode GetRecursiveMode()
        {
            return (SyncLib.DB.RecursiveMode)System.Enum.Parse(typeof(SyncLib.DB.RecursiveMode), RecursiveMode);
        }

        /// <summary>
        /// Set NodeType
        /// </summary>
        /// <param name="nodeType">The NodeType</param>
        public void SetNodeType(NodeType nodeType)
        {
            NodeType = nodeType.ToString();
        }

        /// <summary>
        /// Set EventType
        /// </summary>
        /// <param name="eventType">The EventType</param>
        public void SetEventType(SyncLib.DB.EventType eventType)
        {
            EventType = eventType.ToString();
        }

        /// <summary>
        /// Set SyncPathType
        /// </summary>
        /// <param name="syncType">The SyncPathType</param>
        public void SetSyncType(SyncLib.DB.SyncPathType syncType)
        {
            SyncType = syncType.ToString();
        }
        /// <summary>
        /// Set SyncStatus
        /// </summary>
        /// <param name="syncStatus">The SyncStatus</param>
        public void SetSyncStatus(SyncLib.DB.SyncStatus syncStatus)
        {
            SyncStatus = syncStatus.ToString();
        }

        /// <summary>
        /// Set SyncDirection
        /// </summary>
        /// <param name="syncDirection">The SyncDirection</param>
        public void SetSyncDirection(SyncLib.DB.SyncDirection syncDirection)
        {
            SyncDirection = syncDirection.ToString();
        }
        /// <summary>
        /// Set RecursiveMode
        /// </summary>
        /// <param name="recursiveMode">The RecursiveMode</param>
        public void SetRecursiveMode(SyncLib.DB.RecursiveMode recursiveMode)
        {
            RecursiveMode = recursiveMode.ToString();
        }

        /// <summary>
        /// Tostring
        /// </summary>
        /// <returns>The stringrepresentation</returns>
        public override string ToString()
        {
            return "EVENT => [Path:" + Path + "] [Parent:" + Parent + "] [EventType:" + EventType + "] [Nodetype:" + NodeType + "] SyncType[:" + SyncType + "]";
        }
    }
}
