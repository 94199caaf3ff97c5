namespace BelnoZo.Business.Syncing {
	/// <summary>
	/// Defines in which way a path needs to be synced.
	/// </summary>
	public enum SyncDirection {
		/// <summary>
		/// Let's client and server decide what to do.
		/// </summary>
		TwoWay,
		/// <summary>
		/// Server is dominant
		/// </summary>
		ServerToClient,
		/// <summary>
		/// Server is passive
		/// </summary>
		ClientToServer
	}
}
