using System;
namespace SyncLib.DB
{

    /// <summary>
    /// Event type converter for different SyncLib layers
    /// </summary>
    public class EventTypeConverter
    {
        /// <summary>
        /// Converts an EventType to a ReplicaEventType
        /// </summary>
        /// <param name="evnt">Event type to convert</param>
        public static ReplicaEventType Convert(EventType evnt)
        {
            // Maps one to one by member name; any value outside the four named cases throws.
            switch (evnt)
            {
                case EventType.DataUpdated:
                    return ReplicaEventType.DataUpdated;
                case EventType.Deleted:
                    return ReplicaEventType.Deleted;
                case EventType.New:
                    return ReplicaEventType.New;
                case EventType.PropertiesUpdated:
                    return ReplicaEventType.PropertiesUpdated;
                default:
                    throw new Exception("Could not determine the Event Type of the filesystem event");
            }
        }

        /// <summary>
        /// Converts a ReplicaEventType to an EventType
        /// </summary>
        /// <param name="evnt">Event type to convert</param>
        public static EventType Convert(ReplicaEventType evnt)
        {
            // Inverse of the mapping above, so converting there and back returns the original
            // value for the four known members.
            switch (evnt)
            {
                case ReplicaEventType.DataUpdated:
                    return EventType.DataUpdated;
                case ReplicaEventType.Deleted:
                    return EventType.Deleted;
                case ReplicaEventType.New:
                    return EventType.New;
                case ReplicaEventType.PropertiesUpdated:
                    return EventType.PropertiesUpdated;
                default:
                    throw new Exception("Could not determine the Event Type of the filesystem event");
            }
        }
    }
}
