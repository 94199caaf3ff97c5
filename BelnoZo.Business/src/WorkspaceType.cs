namespace BelnoZo.Business {
	/// <summary>
	/// Enables comparing with Type in Workspaces object.
	/// </summary>
	public enum WorkspaceType {
		PersonalFileserver,
        TeamFileserver,
		// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
		DESKSHARE = 100, On, PERSONAL = PersonalFileserver, Personal = PersonalFileserver, TEAM = TeamFileserver,
		FILESERVER = TeamFileserver
	}
}
