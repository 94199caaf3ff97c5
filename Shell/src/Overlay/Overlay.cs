/*
 * Overlay icon states a path can show. None is the default value, and ToString of a member is sent
 * as a status reply.
 */
namespace Shell.Overlay
{
    internal enum Overlay
    {
        None,
        NotInSync,
        UserDisconnected,
        NoConnection,
        NoAccess,
        QuotaExceeded,
        NotPaid,
        LookingForChanges,
        LowLocalDiskSpace,
        UnableToSync,
        ActionRequired,
        UserActionRequired,
        Disconnected,
        Error,
        Ignored,
        InSync,
        Locked,
        Syncing
    }
}
