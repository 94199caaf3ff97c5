/*
 * Event data naming the single sync problem an event concerns.
 */
namespace Problems.Sync
{
	public class SyncProblemEventArgs
	{
		public ISyncProblem SyncProblem
		{
			get;
			private set;
		}

		public SyncProblemEventArgs(ISyncProblem pSyncProblem)
		{
			SyncProblem = pSyncProblem;
		}
	}
}
