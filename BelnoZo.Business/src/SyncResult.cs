namespace BelnoZo.Business {
	/// <summary>
	/// Possible Syncing results defined.
	/// </summary>
	public enum SyncResult {
		Success,
		PathsSkipped,
		PathsFailed,
		FatalError,
		Cancelled,
		// Added: results the sync jobs and their callers name.
		OK = Success, FinishedSuccess = Success, CancelledByUser = Cancelled + 1, NoConnection, Stalled, Failed, Aborted, RequestFailed,
		ConnectionTimeOut, NotAllowed, Error, PendingSync, ReportFailed, ClientNodeNotIndexed
	}
}
