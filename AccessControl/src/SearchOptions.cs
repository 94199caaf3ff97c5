namespace AccessControl
{
	/// <summary>
	/// How a path is matched against the stored permission paths.
	/// </summary>
	public enum SearchOptions
	{
		/// <summary>
		/// Longest stored path equal to or above the path; an unknown value falls back to this.
		/// </summary>
		BestMatch = 0,
		// Added: the name 007 (Local/Directory Revert handlers) asks with for no particular option: the default search.
		None = BestMatch,
		ExactMatch = 1,
		/// <summary>
		/// Longest stored path strictly above the path.
		/// </summary>
		ClosestParent = 2,
	}
}
