namespace BelnoZo.Business {
	/// <summary>
	/// Defines if path needs to be synced because of a remote or a
	/// local change.
	/// </summary>
	public enum SyncPathType {
        /// <summary>
        /// FailedPath is a third kind, besides the local and remote change origins named above.
        /// </summary>
        FailedPath,
		LocalChange,
		RemoteChange
	}
}
