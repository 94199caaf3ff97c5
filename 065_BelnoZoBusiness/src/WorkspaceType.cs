namespace BelnoZo.Business {
	/// <summary>
	/// Enables comparing with Type in Workspaces object.
	/// </summary>
	public enum WorkspaceType {
		PersonalFileserver,
        TeamFileserver
	}
}
