namespace BelnoZo.Business {
	/// <summary>
	/// Possible Syncing results defined.
	/// </summary>
	public enum SyncResult {
		Success,
		PathsSkipped,
		PathsFailed,
		FatalError,
		Cancelled
	}
}
