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
        ClientNodeNotIndexed
    }
}
