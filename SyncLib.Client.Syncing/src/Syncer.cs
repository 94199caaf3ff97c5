/*
 * Wraps one workspace's sync info for its callers. Scheduling and cancelling go to the shared
 * scheduler together with that info. ETA and status notifications from the handler installed into
 * the info are applied to SyncInfo and raised again as SyncInfoChanged. Cancelling through the
 * Cancellable base cancels the scheduled sync and then confirms.
 */
using Logging.Targets;
using DaldeNor;


using _l = Logging;

#pragma warning disable CS0067

namespace SyncLib.Client.Syncing
{
    public class Syncer<T> : Cancellable
        where T : ISyncInfo
    {
        private bool disposed;

        private readonly T syncInfo;
        private readonly _l.ILog syncLog;
        private readonly ISyncScheduler<T> syncScheduler;

        public ETASyncInfo SyncInfo;

        public event System.EventHandler<SyncerEventArgs> SyncInfoChanged;

        /// <summary>
        /// Created per Syncer and set as the sync info's notifier, so notifications for this
        /// workspace reach this Syncer.
        /// </summary>
        private SyncInfoHandler infoHanlder = new SyncInfoHandler();
        
        public Syncer(T syncInfo, _l.ILog syncLog, ISyncScheduler<T> syncScheduler)
        {
            this.syncLog = syncLog;
            this.syncInfo = syncInfo;
            this.syncScheduler = syncScheduler;

            // Replaces any notifier the sync info already had.
            syncInfo.SyncInfoNotifier = infoHanlder;
            infoHanlder.EtaChanged += OnEtaChanged;
            infoHanlder.SyncStatusChanged += OnSyncStatusChanged;
        }

        public void ScheduleSync(string caller, string reason)
        {
            syncScheduler.ScheduleSync(this.syncInfo, caller, reason);
        }

        public void CancelSync(string caller, string reason)
        {
            syncScheduler.CancelSync(this.syncInfo, caller, reason);
        }

        /// <summary>
        /// Dispose(false) skips the unsubscribing and only marks the object disposed before passing
        /// on to the base class.
        /// </summary>
        ~Syncer()
        {
           Dispose(false);
        }

        /// <summary>
        /// Confirms only after the scheduler has cancelled the workspace's queued jobs.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            syncScheduler.CancelSync(syncInfo, info.Caller, info.Reason);
            confirmCancel.Confirm();
        }


        #region sync info handler
        private void OnEtaChanged(object o, EtaAndProgressionArgsEventArgs e)
        {
            // The ETA and progression are copied into SyncInfo before listeners are told, so
            // handlers read the new values.
            this.SyncInfo.UpdateEta(e.ETA, e.Progression);
            // The event has no default handler, so it is raised only when a subscriber is
            // attached.
            this.SyncInfoChanged?.Invoke(this, new SyncerEventArgs(this.SyncInfo));
        }

        private void OnSyncStatusChanged(object o, Sync.SyncStatusEventArgs e)
        {
            this.SyncInfo.UpdateSyncStatus(e.State);
            this.SyncInfoChanged?.Invoke(this, new SyncerEventArgs(this.SyncInfo));
        }
        #endregion

        #region IDisposable 
        /// <summary>
        /// The disposed flag makes a second call return at once. The sync info keeps its reference
        /// to the handler; only the two subscriptions are removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                infoHanlder.EtaChanged -= OnEtaChanged;
                infoHanlder.SyncStatusChanged -= OnSyncStatusChanged;
                infoHanlder = null;
            }
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
