namespace BelnoZo.Business {
	/// <summary>
	/// FullSync for syncing the whole workspace, PathSync for syncing workspace partially
	/// </summary>
	public enum SyncType {
		FullSync,
		PathSync,
		// Added: the dashboard request's kind (DashboardApi).
		TwoWay
	}
}
