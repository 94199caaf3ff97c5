/*
 * Records one sync event as a serialisable entity, keeping enum and bool values as their string
 * names so the stored row is plain text. Typed Get/Set pairs convert between those names and the
 * enums with Enum.Parse and ToString. Constructors fill the fields from an IEventInfo, choosing
 * client, server or replica values by runtime type, and derive Parent from the path through
 * PathHelper. Equals and the matching GetHashCode compare the text fields.
 */
using DB.Models;
using SyncLib.DB.Models.Info;
using System;
using System.Runtime.Serialization;
namespace SyncLib.DB.Models
{
    [Serializable]
    public class Event : Entity
    {
        public string Path { get; set; }
        public string NodeType { get; set; }
        public string EventType { get; set; }
        /// <summary>
        /// Holds "True" or "False" text; IsHighPriority reads it with bool.Parse, so null or other
        /// text makes that getter throw.
        /// </summary>
        public string HighPriority { get; set; } = bool.FalseString;
        /// <summary>
        /// These three start empty: GetSyncStatus maps empty to ToSync, but GetSyncType and
        /// GetSyncDirection pass it to Enum.Parse and throw.
        /// </summary>
        public string SyncType { get; set; } = "";
        public string SyncStatus { get; set; } = "";
        public string SyncDirection { get; set; } = "";
        public string Parent { get; set; }
        public string PathKey { get; set; }
        /// <summary>
        /// Starts as "None", so GetRecursiveMode parses even when no constructor set it.
        /// </summary>
        public string RecursiveMode { get; set; } = DB.RecursiveMode.None.ToString();
        public string Revert { get; set; } = bool.FalseString;
        /// <summary>
        /// Start empty rather than null, since GetHashCode calls GetHashCode on both.
        /// </summary>
        public string WorkspaceName { get; set; } = "";
        public string LocationId { get; set; } = "";

        /// <summary>
        /// IgnoreDataMember keeps these bool views out of data-contract serialisation, so only the
        /// backing text is stored.
        /// </summary>
        [IgnoreDataMember]
        public bool IsHighPriority
        {
            get { return bool.Parse(HighPriority); }
            set { HighPriority = value.ToString(); }
        }
        [IgnoreDataMember]
        public bool IsRevertEvent
        {
            get { return bool.Parse(Revert); }
            set { Revert = value.ToString(); }
        }

        public Event() { }
        /// <summary>
        /// The delegated constructor already copies WorkspaceName and LocationId for an
        /// IServerEventInfo, so these lines set the same values again.
        /// </summary>
        public Event(IServerEventInfo pInfo) : this((IEventInfo)pInfo)
        {
            WorkspaceName = pInfo.WorkspaceName;
            LocationId = pInfo.LocationID;
        }
        /// <summary>
        /// Path comes from the argument, not pInfo.Path: after the base constructor, Path, PathKey
        /// and Parent are replaced, with PathKey lowercased, e.g. "Docs/A.txt" gives "docs/a.txt".
        /// </summary>
        public Event(string path, IClientEventInfo pInfo) : this((IEventInfo)pInfo)
        {
            SyncStatus = pInfo.SyncStatus.ToString();
            SyncDirection = pInfo.SyncDirection.ToString();
            SyncType = pInfo.SyncType.ToString();
            IsHighPriority = pInfo.HighPriority;
            RecursiveMode = pInfo.RecursiveMode.ToString();
            Revert = pInfo.Revert.ToString();
            Path = path;
            PathKey = path.ToLower();
            Parent = IO.Path.PathHelper.GetParent(this.Path);
        }
        public Event(IReplicaEventInfo pInfo) : this((IEventInfo)pInfo)
        {
            SyncType = pInfo.SyncType.ToString();
        }
        /// <summary>
        /// Checks client, then server, then replica, so an info implementing more than one
        /// interface gets only the first match's fields; fields of unmatched branches keep their
        /// initial values.
        /// </summary>
        public Event(IEventInfo pInfo)
        {
            if (pInfo is IClientEventInfo)
            {
                var info = pInfo as IClientEventInfo;

                SyncStatus = info.SyncStatus.ToString();
                SyncDirection = info.SyncDirection.ToString();
                SyncType = info.SyncType.ToString();
                IsHighPriority = info.HighPriority;
                RecursiveMode = info.RecursiveMode.ToString();
                Revert = info.Revert.ToString();
            }
            else if (pInfo is IServerEventInfo)
            {
                var info = pInfo as IServerEventInfo;
                WorkspaceName = info.WorkspaceName;
                LocationId = info.LocationID;
            }
            else if (pInfo is IReplicaEventInfo)
            {
                var info = pInfo as IReplicaEventInfo;
                SyncType = info.SyncType.ToString();
            }

            EventType = pInfo.EventType.ToString();
            NodeType = pInfo.NodeType.ToString();
            Path = pInfo.Path;
            // PathKey is copied as given, not lowercased here as in the path-taking constructor.
            PathKey = pInfo.PathKey;
            Parent = IO.Path.PathHelper.GetParent(this.Path);
        }

        /// <summary>
        /// Requires each field in the main comparison except LocationId to be non-null on this
        /// instance, as Equals is called on each; LocationId uses == and tolerates null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            Event evnt = obj as Event;
            var result = NodeType.Equals(evnt.NodeType) && EventType.Equals(evnt.EventType) && Path.Equals(evnt.Path)
                         && SyncStatus.Equals(evnt.SyncStatus) && SyncDirection.Equals(evnt.SyncDirection)
                         && HighPriority.Equals(evnt.HighPriority) && WorkspaceName.Equals(evnt.WorkspaceName)
                         && SyncType.Equals(evnt.SyncType) && Revert.Equals(evnt.Revert)
                         && RecursiveMode.Equals(evnt.RecursiveMode) && LocationId == evnt.LocationId;

            // Parent and PathKey count only when both sides have them: an event with a null
            // PathKey equals one whose PathKey is "a/b" if all else matches.
            if(Parent != null && evnt.Parent != null)
            {
                result = result && Parent.Equals(evnt.Parent);
            }

            if(PathKey != null && evnt.PathKey != null)
            {
                result = result && PathKey.Equals(evnt.PathKey);
            }

            return result;
        }
        /// <summary>
        /// Leaves out Parent and PathKey, as Equals may skip them, so equal events hash equally.
        /// Throws if any hashed field is null.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((((((unchecked(17 * 23) ^ NodeType.GetHashCode()) * 23 ^ EventType.GetHashCode()) * 23 ^
                   Path.GetHashCode()) * 23 ^ SyncStatus.GetHashCode())
                   * 23 ^ SyncDirection.GetHashCode()) * 23 ^ HighPriority.GetHashCode()) * 23 ^ WorkspaceName.GetHashCode())
                   * 23 ^ LocationId.GetHashCode()) * 23 ^ Revert.GetHashCode()) * 23 ^ RecursiveMode.GetHashCode();
        }
        /// <summary>
        /// Overwrites evnt's path, keys, node and event type, priority, sync, recursion, workspace
        /// and location fields with this event's text.
        /// </summary>
        public void CloneMembersTo(Event evnt)
        {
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
        /// Typed getters parse stored names with Enum.Parse, which throws on null, empty or unknown
        /// text; only GetSyncStatus has a fallback.
        /// </summary>
        public IO.NodeType GetNodeType()
        {
            return (IO.NodeType)Enum.Parse(typeof(IO.NodeType), NodeType);
        }
        public global::SyncLib.DB.EventType GetEventType()
        {
            return (global::SyncLib.DB.EventType)Enum.Parse(typeof(global::SyncLib.DB.EventType), EventType);
        }
        public SyncPathType GetSyncType()
        {
            return (SyncPathType)Enum.Parse(typeof(SyncPathType), SyncType);
        }
        public SyncStatus GetSyncStatus()
        {
            // An event built without client info keeps SyncStatus empty, which reads as ToSync,
            // the enum's zero value.
            if (string.IsNullOrEmpty(SyncStatus))
                return DB.SyncStatus.ToSync;

            return (SyncStatus)Enum.Parse(typeof(SyncStatus), SyncStatus);
        }
        public SyncDirection GetSyncDirection()
        {
            return (SyncDirection)Enum.Parse(typeof(SyncDirection), SyncDirection);
        }
        public RecursiveMode GetRecursiveMode()
        {
            return (RecursiveMode)Enum.Parse(typeof(RecursiveMode), RecursiveMode);
        }

        /// <summary>
        /// Setters store the enum member name, e.g. SyncStatus.Syncing becomes "Syncing", which the
        /// matching getter parses back.
        /// </summary>
        public void SetNodeType(IO.NodeType nodeType)
        {
            NodeType = nodeType.ToString();
        }
        public void SetEventType(DB.EventType eventType)
        {
            EventType = eventType.ToString();
        }
        public void SetSyncType(SyncPathType syncType)
        {
            SyncType = syncType.ToString();
        }
        public void SetSyncStatus(SyncStatus syncStatus)
        {
            SyncStatus = syncStatus.ToString();
        }
        public void SetSyncDirection(SyncDirection syncDirection)
        {
            SyncDirection = syncDirection.ToString();
        }
        public void SetRecursiveMode(RecursiveMode recursiveMode)
        {
            RecursiveMode = recursiveMode.ToString();
        }

        /// <summary>
        /// Log summary; sync status, direction, priority and workspace are not included.
        /// </summary>
        public override string ToString()
        {
            return "EVENT => [Path:" + Path + "] [Parent:" + Parent +
                   "] [EventType:" + EventType + "] [Nodetype:" + NodeType + "] SyncType[:" + SyncType + "]";
        }

    }
}
