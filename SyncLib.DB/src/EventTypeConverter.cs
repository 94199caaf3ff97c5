/*
 * Maps between EventType and ReplicaEventType in both directions through two static Convert
 * overloads. Each overload maps DataUpdated, Deleted, New and PropertiesUpdated to the member of
 * the same name in the other enum, so converting one of these four there and back returns the
 * starting value. Any other input falls to the default case and throws instead of picking a
 * fallback.
 */
namespace SyncLib.DB
{
    /// <summary>
    /// The typeconverter of the EventTypes coming from FileSystemWatcher
    /// </summary>
    public class EventTypeConverter
    {
        /// <summary>
        /// Convert(EventType)
        /// </summary>
        /// <param name="evnt">The fileSystemEvnt Type</param>
        /// <returns>The ReplicaEventType</returns>
        public static ReplicaEventType Convert(EventType evnt)
        {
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
                    // Reached by any value not listed above, such as an integer cast to EventType
                    // that names no member; a System.Exception is thrown instead of a default
                    // being returned.
                    throw new System.Exception("Could not determine the Event Type of the filesystem event");
            }
        }
        /// <summary>
        /// Convert(EventType)
        /// </summary>
        /// <param name="evnt">The EventType</param>
        /// <returns>The fileSystemEvnt Type</returns>
        public static EventType Convert(ReplicaEventType evnt)
        {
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
                    // Same rule as the other direction: a member added to either enum needs a case
                    // in both methods, or converting it throws here.
                    throw new System.Exception("Could not determine the Event Type of the filesystem event");
            }
        }
    }
}
