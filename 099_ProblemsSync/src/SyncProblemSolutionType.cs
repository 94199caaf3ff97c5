namespace Problems.Sync
{
	/// <summary>
	/// Kinds of action that can resolve a sync problem.
	/// </summary>
	public enum SyncProblemSolutionType
	{
		Rename,

		RenameLocal,

		Conflict,

		Ignore,

		Quarantine,

		Retry,

		Simple,
		// Added: the names the sync problem handler (068) picks solutions by; the solution factory (058) builds each.
		NonProblematival = Conflict, Relocatable = Rename, Renominatible = RenameLocal, Ignorandificatible = Ignore,
		Noncommittaficible = Retry
	}
}
