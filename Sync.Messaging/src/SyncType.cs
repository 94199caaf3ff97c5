/*
 * The outcomes a sync can end with, and whether it was a full or a path sync; SyncReport requests
 * carry both.
 */
namespace Sync.Messaging
{
    public enum SyncResult
    {
        Success,
        PathsSkipped,
        PathsFailed,
        FatalError,
        Cancelled,
        NoConnection,
        SyncNotAllowedByLocal,
        SyncNotAllowedByRemote,
        ComparisonFailed,
        SyncReportFailed,
        SyncRequestFailed,
        SyncNotRequired,
        QuotaExceeded
    }

    public enum SyncType { FullSync, PathSync }
}
