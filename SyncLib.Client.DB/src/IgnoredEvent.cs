/*
 * Stores a sync event with all its fields as plain strings: the node type, event type, sync type
 * and direction hold an enum's ToString text, and the revert flag holds "True" or "False". It can
 * be filled from an Event, from a path plus IClientEventInfo, or from typed values. Get methods
 * parse the text back into enums, and Set methods write it. ToEvent, ToUniqueEvent and the clone
 * methods copy the strings unchanged between this type, other IgnoredEvent instances and Event.
 */
using System;
using DB.Models;
using DaldeNor;
using IO.Path;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.DB
{
    [Serializable]
    public class IgnoredEvent : Entity
    {
        public string Path
        {
            get; set;
        } = "";

        public string PathKey
        {
            get; set;
        } = "";

        public string Parent
        {
            get; set;
        } = "";

        public string NodeType
        {
            get; set;
        } = "";

        public string EventType
        {
            get; set;
        } = "";

        public string SyncType
        {
            get; set;
        } = "";

        public string SyncDirection
        {
            get; set;
        } = "";

        /// <summary>
        /// Defaults to "False", the text of false.ToString(), so IsRevert reads false on a new
        /// instance.
        /// </summary>
        public string Revert
        {
            get; set;
        } = false.ToString();

        public IgnoredEvent() {}

        public IgnoredEvent(Event evnt)
        {
            ID = evnt.ID;
            Path = evnt.Path;
            PathKey = evnt.PathKey;
            Parent = evnt.Parent;
            Revert = evnt.Revert;
            NodeType = evnt.NodeType;
            EventType = evnt.EventType;
            SyncType = evnt.SyncType;
            SyncDirection = evnt.SyncDirection;
        }

        public IgnoredEvent(string path, IClientEventInfo info)
        {
            Path = path;
            // The key is the path in lower case, e.g. "Docs/A.txt" becomes "docs/a.txt"; ToLower
            // uses the current culture.
            PathKey = path.ToLower();
            Parent = IO.Path.PathHelper.GetParent(path);
            Revert = info.Revert.ToString();

            NodeType = info.NodeType.ToString();
            EventType = info.EventType.ToString();
            SyncType = info.SyncType.ToString();
            SyncDirection = info.SyncDirection.ToString();
        }

        /// <summary>
        /// Unlike the constructor above, this one takes the key and parent from the IRelativePath
        /// instead of deriving them from the path string.
        /// </summary>
        public IgnoredEvent(IRelativePath relativePath, IO.NodeType nodeType, SyncLib.DB.EventType eventType, SyncLib.DB.SyncPathType syncPathType, SyncDirection syncDirection, bool revert)
        {
            Path = relativePath.Path;
            PathKey = relativePath.Key;
            Revert = revert.ToString();
            Parent = relativePath.Parent.Path;

            NodeType = nodeType.ToString();
            EventType = eventType.ToString();
            SyncType = syncPathType.ToString();
            SyncDirection = syncDirection.ToString();
        }

        public IO.NodeType GetNodeType()
        {
            // Enum.Parse throws on the empty default or on any text that is not a member name, so
            // these getters fail on a new instance until a value is set.
            return (IO.NodeType)Enum.Parse(typeof(IO.NodeType), NodeType);
        }
        public SyncLib.DB.EventType GetEventType()
        {
            return (SyncLib.DB.EventType)Enum.Parse(typeof(SyncLib.DB.EventType), EventType);
        }
        public SyncPathType GetSyncType()
        {
            return (SyncPathType)Enum.Parse(typeof(SyncPathType), SyncType);
        }

        public SyncLib.DB.SyncDirection GetSyncDirection()
        {
            return (SyncDirection)Enum.Parse(typeof(SyncDirection), SyncDirection);
        }

        public bool IsRevert()
        {
            // Unlike the enum getters, this never throws: empty or unrecognised text counts as
            // false, and "True" is matched without regard to case.
            return bool.TryParse(Revert, out var result) && result;
        }

        public void SetNodeType(IO.NodeType nodeType)
        {
            NodeType = nodeType.ToString();
        }

        public void SetEventType(SyncLib.DB.EventType eventType)
        {
            EventType = eventType.ToString();
        }

        public void SetSyncType(SyncPathType syncType)
        {
            SyncType = syncType.ToString();
        }

        public void SetSyncDirection(SyncLib.DB.SyncDirection syncDirection)
        {
            SyncDirection = syncDirection.ToString();
        }

        /// <summary>
        /// Also copies ID, so the target takes on this record's identity.
        /// </summary>
        public void CloneMembersTo(IgnoredEvent evnt)
        {
            evnt.ID = ID;
            evnt.Path = Path;
            evnt.PathKey = PathKey;
            evnt.NodeType = NodeType;
            evnt.EventType = EventType;
            evnt.Parent = Parent;
            evnt.Revert = Revert;
            evnt.SyncType = SyncType;
            evnt.SyncDirection = SyncDirection;
        }

        /// <summary>
        /// Leaves the target's ID unchanged, so the target keeps its own row or stays new.
        /// </summary>
        public void CloneMembersToWithoutID(IgnoredEvent evnt)
        {
            evnt.Path = Path;
            evnt.PathKey = PathKey;
            evnt.NodeType = NodeType;
            evnt.EventType = EventType;
            evnt.Parent = Parent;
            evnt.Revert = Revert;
            evnt.SyncType = SyncType;
            evnt.SyncDirection = SyncDirection;
        }


        public void CloneMembersFrom(Event evnt)
        {
            ID = evnt.ID;
            Path = evnt.Path;
            PathKey = evnt.PathKey;
            NodeType = evnt.NodeType;
            EventType = evnt.EventType;
            Parent = evnt.Parent;
            Revert = evnt.Revert;
            SyncType = evnt.SyncType;
            SyncDirection = evnt.SyncDirection;
        }

        /// <summary>
        /// Same derivation as the path-and-info constructor, but ID is left unchanged.
        /// </summary>
        public void CloneMembersFrom(string path, IClientEventInfo ino)
        {
            Path = path;
            PathKey = path.ToLower();
            NodeType = ino.NodeType.ToString();
            EventType = ino.EventType.ToString();
            Parent = IO.Path.PathHelper.GetParent(path);
            Revert = ino.Revert.ToString();
            SyncType = ino.SyncType.ToString();
            SyncDirection = ino.SyncDirection.ToString();
        }

        public Event ToEvent()
        {
            return new Event
            {
                ID = ID,
                Path = Path,
                PathKey = PathKey,
                NodeType = NodeType,
                EventType = EventType,
                Parent = Parent,
                Revert = Revert,
                SyncType = SyncType,
                SyncDirection = SyncDirection,
            };
        }

        /// <summary>
        /// ID keeps its default, so the resulting Event is not tied to this record.
        /// </summary>
        public Event ToUniqueEvent()
        {
            return new Event
            {
                Path = Path,
                PathKey = PathKey,
                NodeType = NodeType,
                EventType = EventType,
                Parent = Parent,
                Revert = Revert,
                SyncType = SyncType,
                SyncDirection = SyncDirection,
            };
        }
    }
}
