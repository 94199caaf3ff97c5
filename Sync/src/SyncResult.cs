namespace Sync
{
    /// <summary>
    /// Outcome of a finished sync, reported through SyncFinishedEventArgs.
    /// </summary>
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
        QuotaExceeded,
        // Added: names the business layer's sync job (065 NewSyncJob) reports.
        OK = Success,
        CancelledByUser = Cancelled,
        RequestFailed = SyncRequestFailed,
        ConnectionTimeOut = QuotaExceeded + 1,
        Failed,
        Aborted,
        Stalled,
        Error,
        NotAllowed,
        ReportFailed,
        ClientNodeNotIndexed,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        SUCCESS = Success, FAILED_PATHS = PathsFailed, SOFT_ERROR = PathsSkipped, FATAL_ERROR = FatalError,
        CANCELLED = Cancelled, DISK_QUOTA_EXCEEDED = QuotaExceeded, FAILED_PATH = PathsFailed,
        LICENCE_EXPIRED = Stalled, // 068 NewSyncTask reads it with the server's reason for refusing a sync (065 NewSyncJob: Stalled)
        // Added: the names the business layer's older copy of this enum held (065 SyncJob).
        PendingSync = 100, FinishedSuccess = Success
    }
}
