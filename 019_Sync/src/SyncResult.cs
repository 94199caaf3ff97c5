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
        QuotaExceeded
    }
}
