/*
 * Holds the local and remote event type and sync direction for one path on which both sides
 * changed. Each constructor sets all four values, which cannot be changed afterwards. The
 * constructors either read them from database events or client event infos, or take them directly.
 */
using SyncLib.DB;

namespace SyncLib.Client.Syncing
{
    using DB = SyncLib.DB;
    public class EventConflict
    {
        public EventType LocalEventType { get; private set; }
        public EventType RemoteEventType { get; private set; }
        public SyncDirection LocalSyncDirection { get; private set; }
        public SyncDirection RemoteSyncDirection { get; private set; }


        /// <summary>
        /// A null event on either side gives that side EventType.Skip and SyncDirection.None, so a
        /// missing side can be passed as null.
        /// </summary>
        public EventConflict(DB.Models.Event local, DB.Models.Event remote)
        {
            LocalEventType = local?.GetEventType() ?? EventType.Skip;
            RemoteEventType = remote?.GetEventType() ?? EventType.Skip;
            LocalSyncDirection = local?.GetSyncDirection() ?? SyncDirection.None;
            RemoteSyncDirection = remote?.GetSyncDirection() ?? SyncDirection.None;
        }

        /// <summary>
        /// Uses the same null rules as the database-event constructor: Skip and None stand in for
        /// an absent side.
        /// </summary>
        public EventConflict(DB.Models.Info.IClientEventInfo local, DB.Models.Info.IClientEventInfo remote)
        {
            LocalEventType = local?.EventType ?? EventType.Skip;
            LocalSyncDirection = local?.SyncDirection ?? SyncDirection.None;
            RemoteEventType = remote?.EventType ?? EventType.Skip;
            RemoteSyncDirection = remote?.SyncDirection ?? SyncDirection.None;
        }

        /// <summary>
        /// Use this when only the event types are known; both directions are set to None.
        /// </summary>
        public EventConflict(EventType localEventType, EventType remoteEventType)
        {
            LocalEventType = localEventType;
            RemoteEventType = remoteEventType;
            LocalSyncDirection = SyncDirection.None;
            RemoteSyncDirection = SyncDirection.None;
        }

        public EventConflict(EventType localEventType, EventType remoteEventType, SyncDirection localSyncDir, SyncDirection remoteSyncDir)
        {
            LocalEventType = localEventType;
            RemoteEventType = remoteEventType;
            LocalSyncDirection = localSyncDir;
            RemoteSyncDirection = remoteSyncDir;
        }

    }

}
