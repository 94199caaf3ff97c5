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
        UserActionRequired,
        // Added: states the sync jobs and the replica wrapper set (older names where the meaning is the same).
        SS_SYNCED = InSync,
        SS_SYNCWARN = NotInSync,
        failed = UnableToSync,
        WaitingForServer = UserActionRequired + 1,
        Scheduled,
        Sending,
        Started,
        fullSync
	}
}
