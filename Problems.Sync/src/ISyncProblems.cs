/*
 * Contract for a collection of sync problems of type T: lookup by path, adding from raw details,
 * solving all, removal, and an event carrying the problems still remaining.
 */
using IO;
using IO.Path;
using System;
using System.Collections.Generic;

namespace Problems.Sync
{
	public interface ISyncProblems<T> where T : ISyncProblem
	{
		event EventHandler<SyncProblemsEventArgs> NotifyRemainingSyncProblems;
		IEnumerable<T> GetAll();
		bool TryGetSyncProblemByPath(IPath pPath, out T pSyncProblem);
		bool AddSyncProblem(IPath pPath, NodeType pNodeType, SyncError pProblemType, PathOrigin pPathOrigin);
		bool SolveAll(bool pAutoSolve);
		bool RemoveSyncProblem(T pSyncProblem);
		void RemoveSyncProblems(IEnumerable<T> pSyncProblems);
	}
}
