/*
 * Ties one local sync replica to a filesystem watcher, an indexer and the user ignore rules, and
 * turns their events into syncRequired notifications or full-sync scheduling for the owning
 * workspace. The constructor reuses a watcher already registered for the workspace name or creates
 * one, migrates the workspace if it is not yet indexed, attaches watcher and ignore handlers,
 * forces an ignore notification and only then starts the watcher. Watcher change batches are
 * indexed on the filesystem thread switcher, while watcher errors and path handler failures are
 * handled on the main switcher. Close flushes the watcher and closes the replica, then always runs
 * cleanup that unregisters the watcher and raises replicaClosed; DoCancel cancels watcher and
 * replica in parallel.
 */
using ErrorEventArgs = ErrorHandling.ErrorEventArgs;
using ErrorHandling;
using Ignores;
using DaldeNor;
using Sync;
using Sync.Replica;
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Connection;
using Threading;
using SyncLib.Client.Replica;
using SyncLib.Indexing;
using SyncLib.FilesystemChanges;
using BelnoZo.Business.Replcia.Upgrade;
using IO.filesystem.Watcher;
namespace BelnoZo.Business
{
    internal class ReplicaWrapper : CriticalCancelation
    {
        #region Log
        protected static readonly ILog Log = LogManager.GetClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// Set by the first Dispose call so that later calls return at once.
        /// </summary>
        public bool disposed;
        public IClientLocalReplica Replica { get; private set; }

        /// <summary>
        /// Raised by CleanupClosedReplica after Close, with the replica as sender.
        /// </summary>
        public event EventHandler replicaClosed;
        /// <summary>
        /// Raised with the workspace looked up by the replica's name and this replica, after
        /// indexed changes, watcher errors, migration requests, removed ignores or a handled path
        /// batch that reports SyncRequired.
        /// </summary>
        public event SyncRequired syncRequired;

        private IFileSystemWatcherWrapper ReplicaWatcher { get; set; }
        public IIndexer Indexer { get; private set; }
        /// <summary>
        /// Built for this wrapper around the replica; its Failed event leads to an index reset and
        /// a full-sync request.
        /// </summary>
        private readonly IPathEventHandler PathEventHandler;
        private readonly IIgnores Ignores;

        #region Lifecycle
        /// <summary>
        /// If no watcher can be found or created, the workspace is saved with a full sync required
        /// and a failed sync status, and the constructor throws before any handler is attached.
        /// </summary>
        public ReplicaWrapper(Workspace pWorkspace, LocalReplica pLocalReplica, IClientLocalReplica pSyncReplica, IFilesystemWatcherFactory fswFactory, IIgnores pIgnores, IIndexer indexer)
        {
            Replica = pSyncReplica;
            Ignores = pIgnores;
            Indexer = indexer;
            PathEventHandler = new PathEventHandler(Replica);
            PathEventHandler.PathEventsHandled += PathEventHandler_PathEventsHandled;
            PathEventHandler.Failed += PathEventHandler_Failed;

            // A watcher already registered under this workspace name is reused, so only one
            // watcher exists per workspace.
            ReplicaWatcher = BelnoZo.Business.ReplicaWatcher.ReplicaWatcherFactory.getByWorkspace(pWorkspace.Name);
            if(ReplicaWatcher == null)
                ReplicaWatcher = BelnoZo.Business.ReplicaWatcher.ReplicaWatcherFactory.create(fswFactory, pSyncReplica, pLocalReplica.FileSystemSyncDelay, Settings.ReplicaWatcherBufferSize);

            if (ReplicaWatcher != null)
            {
                // Runs before the handlers are attached; the migrator's sync requests are
                // forwarded through this wrapper's syncRequired.
                if(!pWorkspace.Indexed)
                    DoUpgrade();

                ReplicaWatcher.PathsChanged += ReplicaWatcher_filesChanged;
                ReplicaWatcher.Error += ReplicaWatcher_Error;
                Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
                Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
                Ignores.UserIgnoresUpdated += Ignores_UserIgnoresUpdated;
                // Called only after the three ignore handlers are attached, so any notification it
                // raises reaches them before the watcher starts.
                Ignores.ForceNotification();                
                ReplicaWatcher.Start();
            }
            else
            {
                // The full-sync and failed status are saved before throwing, so the workspace is
                // fully synced later even though no wrapper exists for it.
                CriticalSituationNotifier.getInstance().Report(ErrorClass.Error, string.Format("Failed to start the replicaWatcher for {0}. FileSyncing won't work! Will full sync", pWorkspace.Label));
                pWorkspace.FullSyncStatus = FullSyncState.Required;
                pWorkspace.SyncStatus = SyncState.failed;
                WorkspaceFactory.getInstance().Update(pWorkspace);
                throw new Exception("Failed to start ReplicaWatcher");
            }
        }

        #region Shutdown
        /// <summary>
        /// Any error from flushing, detaching handlers or closing the replica is logged and
        /// swallowed; CleanupClosedReplica runs either way.
        /// </summary>
        public void Close()
        {
            try
            {
                // Flush is called first, while the ignore handlers and the replica are still
                // attached.
                ReplicaWatcher.Flush();

                Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
                Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
                Ignores.UserIgnoresUpdated -= Ignores_UserIgnoresUpdated;

                PathEventHandler.PathEventsHandled -= PathEventHandler_PathEventsHandled;
                Replica.Close();                
            }
            catch (Exception e)
            {
                Log.Error("An error occurred when closing ILocalReplica for vault [" + Replica.WorkspaceName + "]. Executing cleanup logic anyway.", e);
            }
            CleanupClosedReplica();
        }
        /// <summary>
        /// Detaches the watcher handlers and removes the watcher from the per-workspace registry,
        /// so a later wrapper for the same workspace builds a new one. Then it raises
        /// replicaClosed.
        /// </summary>
        private void CleanupClosedReplica()
        {
            ReplicaWatcher.PathsChanged -= ReplicaWatcher_filesChanged;
            ReplicaWatcher.Error -= ReplicaWatcher_Error;

            BelnoZo.Business.ReplicaWatcher.ReplicaWatcherFactory.removeByWorkspace(Replica.WorkspaceName);
            replicaClosed?.Invoke(Replica, new EventArgs());
        }

        /// <summary>
        /// Stops path handling without closing the replica. If the handler is still handling paths,
        /// FullSyncStatus is set to Required on the workspace fetched by name, because those
        /// changes may be left unfinished.
        /// </summary>
        public void Shutdown()
        {
            ReplicaWatcher.PathsChanged -= ReplicaWatcher_filesChanged;
            PathEventHandler.PathEventsHandled -= PathEventHandler_PathEventsHandled;
            if (PathEventHandler != null)
            {
                if (PathEventHandler.HandlingPaths)
                    WorkspaceFactory.getInstance().getByName(Replica.WorkspaceName).FullSyncStatus = FullSyncState.Required;
                PathEventHandler.Shutdown();
            }
        }
        #endregion
        #endregion

        #region Event Handler
        #region Path Events
        /// <summary>
        /// Acts only when the handled batch reports SyncRequired. A workspace whose status is
        /// fullSync is set to failed and saved, and then syncRequired is raised.
        /// </summary>
        private void PathEventHandler_PathEventsHandled(object sender, PathEventsHandledEventArgs e)
        {
            if (e.SyncRequired)
            {
                Workspace ws = WorkspaceFactory.getInstance().getByName(Replica.WorkspaceName);
                if (ws != null && ws.SyncStatus == SyncState.fullSync)
                {
                    ws.SyncStatus = SyncState.failed;
                    WorkspaceFactory.getInstance().Update(ws);
                }
                syncRequired?.Invoke(ws, this.Replica);
            }
        }
        /// <summary>
        /// When called off the main switcher, it queues itself there and returns. On the main
        /// thread it logs, sets FullSyncStatus to Required and resets the replica index.
        /// </summary>
        private void PathEventHandler_Failed(object sender, EventArgs e)
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(PathEventHandler_Failed, sender, e);
                return;
            }

            Workspace ws = WorkspaceFactory.getInstance().getByName(Replica.WorkspaceName);
            if (ws != null)
            {
                Log.Error("An error occurred while handling filesystem changes in PathEventHandler ==> Will Reindex and schedule FullSync for vault [" + ws.Label + "-" + ws.Name + "]");
                ws.FullSyncStatus = FullSyncState.Required;
                this.Replica.ResetIndex();
            }
        }
        #endregion

        #region Replica Watcher
        /// <summary>
        /// The first call only queues itself on the filesystem switcher. A non-empty batch goes to
        /// the indexer, and syncRequired is raised only when IndexFilesystemEvents returns true.
        /// </summary>
        private void ReplicaWatcher_filesChanged(object sender, FSChangeEventArgs e)
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher<object, FSChangeEventArgs>(ThreadSwitcherFactory.FSSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                Log.Debug("ReplicaWatcher_filesChanged called at: " + DateTime.Now.ToString());
                threadSwitcher.runAsync(ReplicaWatcher_filesChanged, sender, e);
                return;
            }
            Log.Debug("ReplicaWatcher_filesChanged thread switched at: " + DateTime.Now.ToString());
            if (e.Changes.Count() > 0 && PathEventHandler != null)
            {
                Log.Debug(string.Format("{0} Filesystem event(s) found handle path events.", e.Changes.Count()));
                bool indexed = Indexer.IndexFilesystemEvents(e.Changes);
                if(indexed)
                    NotifySyncRequired();
            }
        }

        private void NotifySyncRequired()
        {
            var ws = WorkspaceFactory.getInstance().getByName(Replica.WorkspaceName);
            syncRequired?.Invoke(ws, this.Replica);
        }

        /// <summary>
        /// On the main switcher, any watcher error, which per the log message can also mean too
        /// many changes at once, sets FullSyncStatus to Required and raises syncRequired.
        /// </summary>
        private void ReplicaWatcher_Error(object sender, ErrorEventArgs e)
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher<object, ErrorEventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(ReplicaWatcher_Error, sender, e);
                return;
            }
            Workspace ws = WorkspaceFactory.getInstance().getByName(Replica.WorkspaceName);
            if (ws != null)
            {
                Log.Error(string.Format("An error occurred, or too many files changed at once for Workspace {0} ==> Schedule Full Sync", ws.Label));
                ws.FullSyncStatus = FullSyncState.Required;
                syncRequired?.Invoke(ws, Replica);
            }
        }
        #endregion

        #region User Ignore Events
        /// <summary>
        /// Like the other ignore handlers, it first rebuilds the replica's ignore filter from the
        /// system patterns plus the regex patterns of every active user ignore.
        /// </summary>
        private void Ignores_UserIgnoresRemoved(object sender, UserIgnoresEventArgs e)
        {
            var userIgnores = Ignores.GetUserIgnores();
            Replica.IgnoreFilter.SetIgnores(Ignores.GetSystemIgnorePatterns().ToList(), userIgnores.Where(i => i.Active).Select(i => i.GetRegexPattern()).ToList());
            //handle removed ignores
            if (e.UserIgnores.Any())
            {
                // Changes held back by the removed patterns move back to the event list and a sync
                // is requested. If the event lists no patterns and no user ignores remain, the "*"
                // pattern moves every held change back, and no sync is requested.
                Replica.ReplicaChanges.MoveFromIgnoresToEventsRegex(e.UserIgnores.Select(i => i.GetRegexPattern()));
                syncRequired?.Invoke(WorkspaceFactory.getInstance().getByName(Replica.WorkspaceName), Replica);
            }
            else if (!userIgnores.Any())
                Replica.ReplicaChanges.MoveFromIgnoresToEventsRegex(new System.Collections.Generic.List<string> { "*" });
        }

        /// <summary>
        /// After rebuilding the filter, it throws if the replica has no change store. Otherwise it
        /// moves held changes between the event list and the ignore list, based on the Active flag
        /// of each entry in the event.
        /// </summary>
        private void Ignores_UserIgnoresAdded(object sender, UserIgnoresEventArgs e)
        {
            var userIgnores = Ignores.GetUserIgnores();
            var systemIgnores = Ignores.GetSystemIgnorePatterns().ToList();
            var notIgnored = userIgnores.Where(i => i.Active).Select(i => i.GetRegexPattern()).ToList();
            Replica.IgnoreFilter.SetIgnores(systemIgnores, notIgnored);

            // Active entries send their matching changes into ignores and inactive entries send
            // theirs back to events. For example, one active and one inactive entry produce one
            // move in each direction.
            var disabled = e.UserIgnores.Where(i => i.Active).ToList();
            var active = e.UserIgnores.Where(i => !i.Active).ToList();
            if (Replica.ReplicaChanges == null)
                throw new NullReferenceException("Replica.ReplicaChanges is NULL");
            Replica.ReplicaChanges.MoveFromEventsToIgnoresRegex(disabled.Select(i => i.GetRegexPattern()).ToList());
            Replica.ReplicaChanges.MoveFromIgnoresToEventsRegex(active.Select(i => i.GetRegexPattern()).ToList());
        }

        /// <summary>
        /// Same rebuild and two-way move as the added case, so toggling an entry's Active flag
        /// moves its matching changes into or out of the ignore list.
        /// </summary>
        private void Ignores_UserIgnoresUpdated(object sender, UserIgnoresEventArgs e)
        {
            var userIgnores = Ignores.GetUserIgnores();
            Replica.IgnoreFilter.SetIgnores(Ignores.GetSystemIgnorePatterns().ToList(), userIgnores.Where(i => i.Active).Select(i => i.GetRegexPattern()).ToList());

            var disabled = e.UserIgnores.Where(i => i.Active).ToList();
            var active = e.UserIgnores.Where(i => !i.Active).ToList();
            Replica.ReplicaChanges.MoveFromEventsToIgnoresRegex(disabled.Select(i => i.GetRegexPattern()).ToList());
            Replica.ReplicaChanges.MoveFromIgnoresToEventsRegex(active.Select(i => i.GetRegexPattern()).ToList());
        }
        #endregion        

        #endregion

        #region Helper
        /// <summary>
        /// Forwards the migration's sync requests to this wrapper's syncRequired. upgradedHandler
        /// is declared before it is assigned so the lambda can detach itself and syncHandler once
        /// upgradeFinished fires.
        /// </summary>
        private void DoUpgrade()
        {
            var objUpgrader = new Migration();
            var syncHandler = new SyncRequired((Workspace w, IClientLocalReplica l) =>
            {
                this.syncRequired?.Invoke(w, l);
            });

            EventHandler upgradedHandler = null;
            upgradedHandler = new EventHandler((object o, EventArgs e) =>
            {
                objUpgrader.syncRequired -= syncHandler;
                objUpgrader.upgradeFinished -= upgradedHandler;
            });
            objUpgrader.syncRequired += syncHandler;
            objUpgrader.upgradeFinished += upgradedHandler;
            objUpgrader.Migrate(ReplicaWatcher, Replica, Indexer);
        }
        #endregion

        #region Cancelation and Disposing
        /// <summary>
        /// Only an explicit dispose disposes the watcher; a finalizer call just marks the object
        /// disposed. In both cases the base class is called, and only on the first call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                ReplicaWatcher.Dispose();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancels the watcher and the replica in parallel and waits for both. Confirm sits in
        /// finally, so cancellation is confirmed even if either cancel throws.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            {
                Task.WaitAll(new List<Task>
                {
                    Task.Run(() => ReplicaWatcher.Cancel(info)),
                    Task.Run(() => Replica.Cancel(info))
                }.ToArray());
            }
            finally
            {
                confirmCancel.Confirm();
            }
        }

        /// <summary>
        /// Passes false so the watcher is not touched during finalization.
        /// </summary>
        ~ReplicaWrapper()
        {
            Dispose(false);
        }
        #endregion
    }
}
