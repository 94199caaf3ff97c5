namespace BelnoZo.Business {
	/// <summary>
	/// These indicate if the path still has to be synced. If it doesn't it should
	/// be deleted.
	/// </summary>
	public enum SyncPathState {
		/// <summary>
		/// There is no finished state; a synced path is removed instead.
		/// </summary>
		ToSync,
		Syncing
	}
}
