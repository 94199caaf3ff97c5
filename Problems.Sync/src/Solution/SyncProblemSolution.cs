/*
 * Base solution holding the problem it acts on, for subclasses' Solve to use.
 */
using IO.Path;

namespace Problems.Sync.Solution
{
	public abstract class SyncProblemSolution : ISyncProblemSolution
	{
		protected ISyncProblem syncProblem;

		public SyncProblemSolution(ISyncProblem pSyncProblem)
		{
			syncProblem = pSyncProblem;
		}

		public abstract bool Solve();
	}
}
