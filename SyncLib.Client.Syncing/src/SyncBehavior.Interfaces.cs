namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Contravariant in T, so a scheduler for a base sync info type also accepts derived ones.
    /// </summary>
    public interface ISyncScheduler<in T>
        where T : ISyncInfo
    {
        /// <summary>
        /// caller and reason describe the request; the bool reports whether it was accepted.
        /// </summary>
        bool ScheduleSync(T pVault, string caller, string reason);
        bool CancelSync(T pVault, string caller, string reason);
        void CancelAll(string caller, string reason);
    }

    public interface ISyncBehavior
    {
        void SyncReplicas();
    }

    /// <summary>
    /// Queue of sync jobs for one workspace.
    /// </summary>
    public interface IWorkspaceSyncQueue
    {
        #region Props

        int Count { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Use this function to check if
        /// the queue has a Push or Sync
        /// job scheduled
        /// </summary>
        /// <returns></returns>
        bool AlreadyScheduled();

        /// <summary>
        /// Returns false when the job was not added.
        /// </summary>
        bool Add(ISyncJob pSyncJob);
        bool Remove(ISyncJob pSyncJob);

        bool Cancel(string caller, string reason);

        /// <summary>
        /// Hands out the job that should run next.
        /// </summary>
        ISyncJob GetNextSyncJob();

        #endregion
    }
}
