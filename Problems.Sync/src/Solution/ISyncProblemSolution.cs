/*
 * One solving action, whose Solve returns whether it succeeded.
 */
namespace Problems.Sync.Solution
{
	public interface ISyncProblemSolution
	{
		bool Solve();
	}
}
