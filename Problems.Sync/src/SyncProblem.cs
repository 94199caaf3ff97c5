/*
 * Base for one sync problem, holding the path, node type, error, origin and retry limit given at
 * construction. Subclasses implement Solve and report the outcome by calling OnSolveSuccess or
 * OnSolveFailed. Those raise SolveSucces and SolveFailed, and SyncProblems has a handler for the
 * former.
 */
using IO.Path;
using IO;
using System;

namespace Problems.Sync
{
	public abstract class SyncProblem : ISyncProblem
	{
		protected IPath path;
		protected NodeType nodeType;
		protected SyncError syncError;

		protected PathOrigin pathOrigin;

		protected int retries;
		protected int maxRetries;

		public IPath Path { get { return path; } }

		public NodeType NodeType { get { return nodeType; } }

		public SyncError SyncError { get { return syncError; } }

		public PathOrigin PathOrigin { get { return pathOrigin; } }

		public int Retries { get { return retries; } }

		public int MaxRetries { get { return maxRetries; } }

		public event EventHandler<SyncProblemEventArgs> SolveSucces;
		public event EventHandler<SyncProblemEventArgs> SolveFailed;

		public SyncProblem(IPath pPath, NodeType pNodeType, SyncError pSyncError, PathOrigin pPathOrigin, int pMaxRetries)
		{
			path = pPath;
			nodeType = pNodeType;
			syncError = pSyncError;
			pathOrigin = pPathOrigin;
			maxRetries = pMaxRetries;
		}

		public abstract bool Solve(bool pAutoSolve);

		protected virtual void OnSolveSuccess(SyncProblemEventArgs e)
		{
			// The null-conditional invoke skips raising the event when no handler is attached.
			SolveSucces?.Invoke(this, e);
		}

		protected virtual void OnSolveFailed(SyncProblemEventArgs e)
		{
			SolveFailed?.Invoke(this, e);
		}

	}
}
