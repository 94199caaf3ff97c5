namespace AccessControl
{
	/// <summary>
	/// Outcome of adding or updating a permission.
	/// </summary>
	public enum AddOrUpdateType
	{
		Added,
		Updated,
		Unchanged
	}
}
