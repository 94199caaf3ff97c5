namespace AccessControl
{
	/// <summary>
	/// Outcome of adding or updating a permission.
	/// </summary>
	public enum AddOrUpdateType
	{
		Added,
		Updated,
		Unchanged,
		// Names PathPermissionUpdater (020) compares with.
		Add = Added,
		Update = Updated
	}
}
