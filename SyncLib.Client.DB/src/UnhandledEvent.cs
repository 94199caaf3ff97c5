/*
 * Holds an event with its kinds as typed enum members instead of text, and converts to and from
 * Event through Event's typed getter and setter methods.
 */
using DB.Models;
using SyncLib.DB.Models;
using SyncLib.DB;
using IO;
using IO.Path;
using DaldeNor;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.DB
{
    public class UnhandledEvent : Entity
    {
        public bool Revert { get; set; }
        public bool IsHighPriority { get; set; }
        public string Path { get; set; }
        public string PathKey { get; set; }
        public string Parent { get; set; }
        public NodeType NodeType { get; set; }
        public EventType EventType { get; set; }
        public SyncStatus SyncStatus { get; set; }
        public SyncPathType SyncType { get; set; }
        public SyncDirection SyncDirection { get; set; }
        public RecursiveMode RecursiveMode { get; set; }

        public UnhandledEvent() {}

        /// <summary>
        /// ID is not copied from the Event, so a new instance keeps the default ID.
        /// </summary>
        public UnhandledEvent(Event evnt)
         {
            // Event names this flag IsRevertEvent.
            Revert = evnt.IsRevertEvent;
            IsHighPriority = evnt.IsHighPriority;
            Path = evnt.Path;
            PathKey = evnt.PathKey;
            Parent = evnt.Parent;
            NodeType = evnt.GetNodeType();
            EventType = evnt.GetEventType();
            SyncStatus = evnt.GetSyncStatus();
            SyncType = evnt.GetSyncType();
            SyncDirection = evnt.GetSyncDirection();
            RecursiveMode = evnt.GetRecursiveMode();
        }

        /// <summary>
        /// Builds a new Event that also omits ID, so neither direction links the two records by
        /// identity.
        /// </summary>
        public Event ToEvent()
        {
            var evnt = new Event
            {
                IsRevertEvent = Revert,
                IsHighPriority = IsHighPriority,
                Path = Path,
                PathKey = PathKey,
                Parent = Parent
            };
            // The enum values go through Event's setter methods because only the plain members are
            // set in the initializer.
            evnt.SetNodeType(NodeType);
            evnt.SetEventType(EventType);
            evnt.SetSyncStatus(SyncStatus);
            evnt.SetSyncType(SyncType);
            evnt.SetSyncDirection(SyncDirection);
            evnt.SetRecursiveMode(RecursiveMode);

            return evnt;
        }
    }
}
