/*
 * Result codes for handling sync work: success, general failures, and local and remote conflicts
 * for new or deleted files and directories. It also lists specific causes such as permissions,
 * path length, locks, cancellation and viruses.
 */
namespace SyncLib.Syncing
{
    public enum SyncHandleResult
    {
        Success,
        Failed,
        ConflictLocalNewFileAlreadyExists,
        ConflictRemoteNewFileAlreadyExists,
        ConflictLocalNewDirectoryAlreadyExists,
        ConflictRemoteNewDirectoryAlreadyExists,
        ConflictLocalDeleteFileDoesntExists,
        ConflictRemoteDeleteFileDoesntExists,
        ConflictLocalDeleteDirectoryDoesntExists,
        ConflictRemoteDeleteDirectoryDoesntExists,
        DeleteFailed,
        NewFailed,
        PropertiesUpdatedFailed,
        DataUpdatedFailed,
        FailedPath,
        PermissionsDenied,
        PathTooLong,
        InvalidCharacters,
        FileNotFound,
        Locked,
        ResponseMessageError,
        SyncCanceled,
        ClientDisconnected,
        IncompatibleCaseSensitivity,
        HandlerRunStartFailed,
        FileContentDifferent,
        Virus,
        /// <summary>
        /// The members above take implicit values 0 to 26 in order, so inserting one shifts every
        /// later number. Unknown is pinned to 65535.
        /// </summary>
        Unknown = ushort.MaxValue
    }
}
