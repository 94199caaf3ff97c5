/*
 * Contract for one failed sync item: its path, error, origin and retry counts, plus Solve, which
 * reports through two events.
 */
using IO;
using IO.Path;
using System;

namespace Problems.Sync
{
	public interface ISyncProblem
	{
		IPath Path { get; }

		NodeType NodeType { get; }

		PathOrigin PathOrigin { get; }

		SyncError SyncError { get; }

		int Retries { get; }

		int MaxRetries { get; }

		event EventHandler<SyncProblemEventArgs> SolveSucces;
		event EventHandler<SyncProblemEventArgs> SolveFailed;

		bool Solve(bool pAutoSolve);
	}
}
