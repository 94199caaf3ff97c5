/*
 * Keeps a list of sync problems, solves them in bulk and tells subscribers what remains after
 * removals. Subclasses add the problems. SyncProblem_SolveSucces drops a problem once it reports
 * success and fires NotifyRemainingSyncProblems only when the list empties.
 */
using IO;
using IO.Path;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Problems.Sync
{
	public abstract class SyncProblems<T> : ISyncProblems<T> where T : ISyncProblem
	{
		protected List<T> syncProblems = new List<T>();
		public event EventHandler<SyncProblemsEventArgs> NotifyRemainingSyncProblems;

		protected SyncProblems()
		{

		}

		public IEnumerable<T> GetAll()
		{
			// Returns the backing list itself, so changing it while a caller enumerates makes that
			// enumeration throw.
			return syncProblems;
		}

		public bool TryGetSyncProblemByPath(IPath pPath, out T pSyncProblem)
		{
			// Takes the first problem whose path equals pPath; with no match Find yields default,
			// so a reference-type T gives false.
			pSyncProblem = syncProblems.Find(sp => sp.Path.Equals(pPath));
			return pSyncProblem != null;
		}

		public abstract bool AddSyncProblem(IPath pPath, NodeType pNodeType, SyncError pProblemType, PathOrigin pPathOrigin);

		public virtual bool SolveAll(bool pAutoSolve)
		{
			bool result = true;
			// Iterates a copy because a successful Solve can reach SyncProblem_SolveSucces, which
			// removes from the list mid-loop.
			foreach(T syncProblem in syncProblems.ToList())
			{
				if(!syncProblem.Solve(pAutoSolve))
				{
					result = false;
				}
			}

			return result;
		}

		protected void SyncProblem_SolveSucces(object sender, SyncProblemEventArgs e)
		{
			e.SyncProblem.SolveSucces -= SyncProblem_SolveSucces;
			syncProblems.Remove((T)e.SyncProblem);

			// Notifies only on the last removal, while RemoveSyncProblem notifies on every call,
			// even when nothing was removed.
			if(syncProblems.Count == 0)
			{
				OnNotifyRemainingSyncProblems();
			}
		}

		protected virtual void OnNotifyRemainingSyncProblems()
		{
			List<ISyncProblem> remainingSyncProblems = new List<ISyncProblem>();
			remainingSyncProblems.AddRange(syncProblems.Select(sp => (ISyncProblem)sp));
			NotifyRemainingSyncProblems?.Invoke(this, new SyncProblemsEventArgs(remainingSyncProblems));
		}

		public bool RemoveSyncProblem(T pSyncProblem)
		{
			bool result = syncProblems.Remove(pSyncProblem);
			OnNotifyRemainingSyncProblems();
			return result;
		}

		public void RemoveSyncProblems(IEnumerable<T> pSyncProblems)
		{
			// Empty input returns without notifying.
			if(!pSyncProblems.Any())
			{
				return;
			}

			foreach(T syncProblem in pSyncProblems.ToList())
			{
				syncProblems.Remove(syncProblem);
			}

			OnNotifyRemainingSyncProblems();
		}
	}
}
