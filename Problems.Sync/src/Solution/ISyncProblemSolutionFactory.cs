/*
 * Builds the solution for a problem, honouring the auto-solve flag.
 */
namespace Problems.Sync.Solution
{
	public interface ISyncProblemSolutionFactory<T> where T : ISyncProblem
	{
		ISyncProblemSolution Create(T pSyncProblem, bool pAutoSolve);
	}
}
