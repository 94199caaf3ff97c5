/*
 * Event data carrying a list of sync problems; SyncProblems passes a fresh copy.
 */
using System.Collections.Generic;

namespace Problems.Sync
{
	public class SyncProblemsEventArgs
	{
		public List<ISyncProblem> SyncProblems
		{
			get;
			private set;
		}
		
		public SyncProblemsEventArgs(List<ISyncProblem> pSyncProblems)
		{
			SyncProblems = pSyncProblems;
		}

	}
}
