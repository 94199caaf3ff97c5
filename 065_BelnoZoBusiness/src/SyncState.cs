namespace BelnoZo.Business {
	/// <summary>
	/// Indicates why sync process stop or wasn't able to start.
	/// </summary>
	public enum SyncState : int {
        ActionRequired,
		NoConnection,
		NoAccess,
		UserDisconnected,
		Syncing,
		InSync,
		NotInSync,
		NotPaid,
		LookingForChanges,
		UnableToSync,
        UserActionRequired
	}
}
