namespace Sync.Messaging.Enum
{
    public enum WorkspaceUpdatedType
    {
        /// <summary>
        /// New members go last, because the values are sent as numbers.
        /// </summary>
        DataUpdated,
        Lock,
        UnLock,
        PermissionsUpdated,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        LOCK = Lock, UNLOCK = UnLock, SYNC = DataUpdated
    }
}
