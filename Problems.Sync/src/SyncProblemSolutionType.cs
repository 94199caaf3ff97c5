/*
 * Kinds of action that can resolve a sync problem.
 */
namespace Problems.Sync
{
	public enum SyncProblemSolutionType
	{
		Rename,

		RenameLocal,

		Conflict,

		Ignore,

		Quarantine,

		Retry,

		Simple
	}
}
