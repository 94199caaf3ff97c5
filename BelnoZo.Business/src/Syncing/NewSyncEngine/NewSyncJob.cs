/*
 * Runs one synchronization pass of a workspace between the local and remote replica, or hands it
 * to the older SyncJob when legacy sync is forced. Start checks that the local replica is loaded,
 * that the authenticator permits syncing and that the persistent connection is ready. It then runs
 * Sync on a worker task, which asks both replicas for permission, compares and orders their
 * changes, and runs them through an EventHandlerExecutor with retry rounds for failed events.
 * Executor callbacks fill shared concurrent collections of retry counts, pending sync problems and
 * pending conflicts, which are written to the vault only after the handlers finish. Afterwards the
 * worker repairs recorded path errors, sends a sync report, raises the static completed event, and
 * OnFinish resets state and raises finished. One CancellationTokenSource is shared by both
 * replicas, every comparer component and the executor, so Cancel or a dropped connection stops all
 * of them.
 */
using DaldeNor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using SyncLib.Client.Replica;
using SyncLib.Indexing;
using SyncLib.Client.Syncing;
using Ignores;
using Sync.Utilities;
using Problems.Sync;
using IO.Helpers;
using SyncLib.Utilities;
using Sync.Replica;
using System.IO;
using AccessControl.Path;
using Client.Problems.Sync;
using System.Threading.Tasks;
using Threading;
using IO.Path;
using SyncLib.DB.Indexing;
using SyncLib.DB;
using IO;
using Sync;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using AccessControl;
using Messaging;
using Messaging.Client;
using Logging;
using Logging.Targets;
using Messaging.Enum;
using SyncResult = Sync.SyncResult;
using SyncType = Sync.SyncType;
using SyncState = Sync.SyncState;
using TransferType = Sync.Messaging.Enum.TransferType;

namespace BelnoZo.Business.Syncing.NewSyncEngine
{
    // The file-level aliases above are hidden by BelnoZo.Business's own enums of these names; these are the ones meant.
    using SyncResult = Sync.SyncResult;
    using SyncType = Sync.SyncType;
    using SyncPathType = SyncLib.DB.SyncPathType;
    using SyncDirection = SyncLib.DB.SyncDirection;

    /// <summary>
    /// Implements IIdentifiable through UniqueId, and that same Guid is the key of this job's
    /// session in EtaAndProgressManager.
    /// </summary>
    public class NewSyncJob : IIdentifiable
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(NewSyncJob));
        /// <summary>
        /// Outcome of the current run. It starts at OK and is overwritten by refusals, failures,
        /// cancellations and handler results. OnFinish reads it to decide whether the replica is
        /// marked imported, RetryPaths reads it to decide whether to retry, and CompleteNewSync
        /// reads it to decide whether a report is sent.
        /// </summary>
        private SyncResult _enmSyncResult = SyncResult.OK;
        public delegate void CompletedEventHandler(NewSyncJob sender, CompletedEventArgs e);
        /// <summary>
        /// Static, so a subscriber hears about every job. It is raised once by the worker in Start,
        /// or by PersistentConnection_Disconnected when no sync is busy. Either way it carries a
        /// copy of the success events.
        /// </summary>
        public static event CompletedEventHandler completed;
        public static event EventHandler started;
        /// <summary>
        /// Instance event raised by OnFinish with null arguments. OnFinish runs on every exit path,
        /// including the early refusals in Start.
        /// </summary>
        public event EventHandler finished;

        public delegate void ProgressUpdated(NewSyncJob sender, ProgressUpdatedEventArgs e);
        /// <summary>
        /// Static; OnProgressChanged relays this job's progress session to it as a rounded
        /// percentage plus ETA.
        /// </summary>
        public static event ProgressUpdated progressUpdated;

        /// <summary>
        /// Set in CompareAndOrderEvents: FullSync when either side demands a full sync, otherwise
        /// PathsSync. It sets the executor's IsFullSync flag and is sent in the sync report.
        /// </summary>
        private SyncType _enmSyncType = SyncType.FullSync;
        /// <summary>
        /// Remaining retry budget per failed event, keyed by the event object itself. AddRetryEvent
        /// seeds and lowers the count. When a failure arrives with the count at 0, a sync problem
        /// is queued and the entry is removed instead of retrying again.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<SyncLib.DB.Models.Event, int> _retryPaths = new System.Collections.Concurrent.ConcurrentDictionary<SyncLib.DB.Models.Event, int>();
        /// <summary>
        /// Problems queued during the run. TryAdd keeps the first error queued for equal problem
        /// info, and CreateSyncProblems writes them to the vault after the handlers have finished.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<SyncProblemInfo, SyncError> _syncProblemsToCreate = new System.Collections.Concurrent.ConcurrentDictionary<SyncProblemInfo, SyncError>();
        /// <summary>
        /// Conflicts keyed by event. createConflictSyncProblem fills it and
        /// CreateConflictSyncProblems persists it; TryAdd keeps the first ConflictInfo for an
        /// event.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<SyncLib.DB.Models.Event, ConflictInfo> _conflictsToCreate = new System.Collections.Concurrent.ConcurrentDictionary<SyncLib.DB.Models.Event, ConflictInfo>();

        /// <summary>
        /// Events kept for the older engine: metadata-updated events plus every compared event.
        /// Events that succeed or are persisted as conflicts are removed again.
        /// </summary>
        private readonly List<SyncLib.DB.Models.Event> _legacySyncEvents = new List<SyncLib.DB.Models.Event>();
        /// <summary>
        /// Events whose handler returned OK. The list is locked on itself because executor
        /// callbacks add to it while completed copies it, and OnFinish clears it.
        /// </summary>
        private readonly List<SyncLib.DB.Models.Event> _successEvents = new List<SyncLib.DB.Models.Event>();

        /// <summary>
        /// Set by Start and startLegacySync and cleared only by OnFinish.
        /// PersistentConnection_Disconnected and Cancel read it to decide whether they must finish
        /// the job themselves.
        /// </summary>
        private bool _busy;

        public bool FullsyncAfterCompletion { get; private set; } = false;

        private readonly SyncJob _oldSyncJob;
        private readonly Workspace _workspace;
        private readonly IClientLocalReplica _localReplica;
        private readonly ILoadable _loadableLocalReplica;
        private readonly ClientRemoteReplica _remoteReplica;
        private readonly IIndexer _indexer;
        private readonly ISyncAuthentication _authenticator;
        private string _strSyncID;
        private readonly LogGroup _logger;
        private readonly ILog _syncLog;

        /// <summary>
        /// Built from the local replica's root and shared by the ReplicaComparer and the executor
        /// for the whole job.
        /// </summary>
        private readonly ISyncNodeCache nodeCache;
        /// <summary>
        /// Refusal text from the remote replica, passed on in CompletedEventArgs. It stays empty
        /// unless the remote SyncRequest refused.
        /// </summary>
        private string _syncNotAllowedReason = string.Empty;
        public Guid UniqueId { get; private set; } = Guid.NewGuid();
        /// <summary>
        /// Single cancellation source for the job, and readonly, so once it is cancelled the job
        /// stays cancelled. Its token goes to both replicas in the constructor and to every
        /// comparer and the executor, so one Cancel call stops all of them.
        /// </summary>
        private readonly CancellationTokenSource m_objCancellationSource = new CancellationTokenSource();
        private CancellationToken m_objCancellationToken;
        private EventHandlerExecutor _executor;
        /// <summary>
        /// Created in Sync right after the sync client is assigned. If Sync fails before that, it
        /// stays null, and CheckSyncErrorsOnNewSyncJobFinish tests for that case.
        /// </summary>
        private SyncErrors syncErrors;
        /// <summary>
        /// Indicates whether the new replica change algorithm has run already
        /// </summary>
        private bool _newSyncChangesRetrieved;
        /// <summary>
        /// Sync-problem store of the workspace's vault. The collected problems and conflicts are
        /// written to it, and the sync report lists its problems.
        /// </summary>
        private readonly IClientSyncProblems _syncProblems;

        /// <summary>
        /// Wires the job's token into both replicas, registers this job with the local replica
        /// through SetSyncId, and subscribes to connection drops; OnFinish removes that
        /// subscription. The local replica is dereferenced without a check from the token
        /// assignment onward, so it has to be non-null.
        /// </summary>
        public NewSyncJob(IClientLocalReplica local, IIndexer indexer, ClientRemoteReplica remote, Workspace pWorkspace, LogGroup logger, ISyncAuthentication authenticator)
        {
            _busy = false;
            _workspace = pWorkspace;
            _localReplica = local;
            _remoteReplica = remote;
            _authenticator = authenticator;

            if (this._localReplica != null)
            {
                ILoadable loadable = this._localReplica;
                if (loadable != null)
                {
                    this._loadableLocalReplica = loadable;
                }
            }

            this._indexer = indexer;

            this.m_objCancellationToken = this.m_objCancellationSource.Token;
            this._localReplica.SyncCancellationToken = this.m_objCancellationToken;
            this._remoteReplica.SyncCancellationToken = this.m_objCancellationToken;

            this._logger = logger;
            // The workspace-specific sync log is only obtained when a LogGroup is given.
            if (this._logger != null)
            {
                this._syncLog = this._logger.GetLog(LogTargets.SyncLog(this._workspace.Name));
            }

            this._localReplica.SetSyncId(this);

            this.nodeCache = new SyncNodeCache(this._localReplica.Root.Root);
            // Unsubscribed in OnFinish, so a finished job no longer reacts to disconnects.
            PersistentConnectionManager.getInstance().Disconnected += new PersistentConnectionEvent(this.PersistentConnection_Disconnected);

            // The vault is looked up by the local replica's workspace name, not by the Workspace
            // object passed in.
            var vault = VaultManager.GetVault(_localReplica.WorkspaceName);
            _syncProblems = vault.SyncProblems;
        }

        /// <summary>
        /// Constructor to add support for the OldSyncJob, old sync engine is still needed for full syncs
        /// </summary>
        /// <param name="local"></param>
        /// <param name="indexer"></param>
        /// <param name="remote"></param>
        /// <param name="oldSyncJob"></param>
        /// <param name="logger"></param>
        public NewSyncJob(IClientLocalReplica local, IIndexer indexer, ClientRemoteReplica remote, SyncJob oldSyncJob, LogGroup logger, ISyncAuthentication authenticator) : this(local, indexer, remote, oldSyncJob.Workspace, logger, authenticator)
        {
            this._oldSyncJob = oldSyncJob;
        }

        ~NewSyncJob()
        {
        }

        public Workspace Workspace { get { return this._workspace; } }

        /// <summary>
        /// True if the system is currently perfoming a sync
        /// </summary>
        public bool Busy { get { return this._busy; } }

        public SyncJob OldSyncJob { get { return this._oldSyncJob; } }

        /// <summary>
        /// Starts the new sync and tries to outsource it to the already existing SyncJob (for FullSync support)
        /// </summary>
        public void Start()
        {
            // Marked busy before any check, so each early exit below goes through OnFinish to
            // clear the flag and raise finished.
            this._busy = true;

            // A local replica that is not loadable or not yet loaded ends the run with
            // NoConnection, and no completed event is raised.
            if (!IsSyncAllowed())
            {
                _syncLog.Info($"Can't sync: LocalReplica not loaded yet for workspace {this.Workspace.Name}.");
                _enmSyncResult = SyncResult.NoConnection;
                OnFinish();
                return;
            }

            // A refusal from the authenticator is also reported as NoConnection. Its reason is
            // only logged, not stored in _syncNotAllowedReason.
            var (syncAllowed, syncNotallowedReason) = _authenticator.IsSyncAllowd();
            if (!syncAllowed)
            {
                _syncLog.Info($"Sync not allowed: {syncNotallowedReason} for {this.Workspace.Name}.");
                _enmSyncResult = SyncResult.NoConnection;
                OnFinish();
                return;
            }

            // With legacy sync forced, the older engine runs instead and none of the steps below
            // apply; startLegacySync finishes the job itself.
            if (Settings.ForceLegacySync)
            {
                startLegacySync();
                return;
            }

            // Checked after the legacy branch, so only the new engine waits for the workspace's
            // persistent connection.
            if (!PersistentConnectionManager.getInstance().IsConnectionReadyForWorkspace(this.Workspace))
            {
                _syncLog.Info("Can't sync: Connection not ready yet for workspace " + this.Workspace.Name + ".");
                _enmSyncResult = SyncResult.ConnectionTimeOut;
                OnFinish();
                return;
            }

            // Raised only once every check has passed, just before the worker task is queued.
            started?.Invoke(this, new EventArgs());

            // The rest runs on the thread pool, so Start returns at once. The worker keeps a fixed
            // order: sync, error repair, report, completed event, status reset, finish.
            Task.Run(() =>
            {
                try
                {
                    // Any exception escaping Sync, for example a cancellation rethrown by
                    // HandleExceptionOutsideOfSync, replaces whatever result was set before with
                    // Failed.
                    Sync();
                }
                catch (Exception e)
                {
                    _syncLog.Error("Synchronizer failed to sync (details in log file)");
                    log.Error("Synchronizer failed to sync: unhandled error", e);
                    _enmSyncResult = SyncResult.Failed;
                }

                try
                {
                    // Runs even after a failed sync, but does nothing if syncErrors was never
                    // created. A failure here is only logged and does not change the result.
                    CheckSyncErrorsOnNewSyncJobFinish();
                }
                catch (Exception)
                {
                    _syncLog.Info("Failed to resolve sync errors");
                }

                // The report is sent before completed is raised, so subscribers already see
                // ReportFailed if delivery failed.
                CompleteNewSync();

                lock (_successEvents)
                {
                    // Subscribers receive a copy of the success events, taken under the lock,
                    // because OnFinish clears the list right after.
                    completed?.Invoke(this, new CompletedEventArgs(_enmSyncResult, _workspace, new List<SyncLib.DB.Models.Event>(_successEvents), _syncNotAllowedReason));
                }
                
                // Resets the status of every replica event to Queued, including events that Sync
                // marked Syncing.
                _localReplica.ReplicaEvents.UpdateStatusForAll(SyncLib.DB.SyncStatus.Queued);

                OnFinish();
                _syncLog.Info("Sync finished");
            });
        }

        /// <summary>
        /// False when the local replica is not loadable or has not finished loading.
        /// </summary>
        private bool IsSyncAllowed()
        {
            return this._loadableLocalReplica?.IsLoaded ?? false;
        }

        /// <summary>
        /// Start the LocalSyncJob or notifies the employer if it can't start yet
        /// </summary>
        /// <returns></returns>
        private void startLegacySync()
        {
            // Only the local replica is asked here. A refusal starts indexing if needed and
            // finishes the job without raising completed.
            Tuple<bool, string, TransferType> localSyncRequestResult = _localReplica.SyncRequest();
            if (!localSyncRequestResult.Item1)
            {
                _syncLog.Info("Sync not allowed by Local Replica: " + localSyncRequestResult.Item2);
                CheckIndexAndStartIfNeeded();
                this.OnFinish();
                return;
            }

            // The legacy job is started on the main thread. Called from another thread, this
            // method reschedules itself there and returns, and the local SyncRequest above is made
            // again on that second call.
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(this.startLegacySync);
                return;
            }

            if (!this._busy)
            {
                this._busy = true;
            }

            // Each call adds a new handler to the legacy job's syncJobFinished, so when the legacy
            // job ends, this job finishes through OnFinish.
            this.OldSyncJob.syncJobFinished += (s, a) =>            
            {
                this.OnFinish();
            };

            // The legacy job's start runs through a DelegateWorker, and the worker's boolean
            // result is always true.
            new DelegateWorker<SyncJob, bool, object>().RunAsync(
                (SyncJob j) => { j.start(); return true; }, this.OldSyncJob
                );
        }

        private void OnFinish()
        {
            // Shared end of every path; the worker, Cancel and a disconnect can each reach it, and
            // every call repeats the cleanup and raises finished. The replica is marked imported
            // only for OK, Error or NotAllowed, so cancelled, timed-out, refused or failed runs
            // leave the import state unchanged.
            this._busy = false;
            this._syncLog.Info("Sync for workspace " + this.Workspace.Name + " [" + this.Workspace.Label + "] is completely done.");

            if (_enmSyncResult == SyncResult.OK || _enmSyncResult == SyncResult.Error || _enmSyncResult == SyncResult.NotAllowed)
            {
                _localReplica.SetImported();
            }
            lock (_successEvents)
            {
                _successEvents.Clear();
            }

            SyncLib.Client.Syncing.SyncProgressDelegator.Instance.Cleanup(_localReplica.WorkspaceName);
            // Removing a freshly created delegate detaches the handler added in the constructor,
            // because delegates compare equal by target and method.
            PersistentConnectionManager.getInstance().Disconnected -= new PersistentConnectionEvent(this.PersistentConnection_Disconnected);
            this.finished?.Invoke(this, null);
        }

        private void CheckIndexAndStartIfNeeded()
        {
            // Reached when a sync request was refused, so the time is used for indexing instead.
            // It is skipped while the replica is still loading, or when the index status is
            // already something other than None.
            if (this._loadableLocalReplica != null && !this._loadableLocalReplica.IsLoaded)
            {
                return;
            }

            if (this._indexer.GetIndexStatus() != IndexStatus.None)
            {
                return;
            }

            (bool res, IndexType indexType) indexprefer;
            // Polls every 500 ms until the indexer's cache has loaded. Cancelling the job token
            // makes the wait throw, which ends the loop by exception.
            while (true) // the while(CacheNotLoaded) is needed to wait for the index cache to be loaded before indexing the storage        
            {
                try
                {
                    indexprefer = this._indexer.GetPreferedIndexMethod();
                }
                catch (CacheNotLoadedExceptions)
                {
                    Task.Delay(500, this.m_objCancellationToken).Wait(this.m_objCancellationToken);
                    continue;
                }
                break;
            }

            // Nothing is indexed when the indexer reports no preference. Partial indexes an empty
            // path list, and None or any other type falls back to a full Index.
            if (indexprefer.res)
            {
                switch (indexprefer.indexType)
                {
                    case IndexType.Full:
                        this._indexer.Index();
                        break;
                    case IndexType.Partial:
                        this._indexer.IndexPaths(new List<IPath>());
                        break;
                    case IndexType.None:
                    default:
                        this._indexer.Index();
                        break;
                }
            }
        }

        /// <summary>
        /// Worker body. It assigns the sync client, asks both replicas for permission, compares and
        /// runs the events, then persists conflicts and problems. Exceptions are mapped to a result
        /// by HandleExceptionOutsideOfSync, and the finally block always detaches from the executor
        /// and the progress session and unregisters the Sync.
        /// </summary>
        private void Sync()
        {
            // Sync Thread            
            this._syncLog.Info("Synchronizer started sync..");
            ReplicaManager.Get(this.Workspace.Name);

            // Sync started :D
            try
            {
                // The remote replica uses the workspace's sync client from the persistent
                // connection. SyncErrors is created right after, so an exception here leaves
                // syncErrors null.
                this._remoteReplica.Client = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(this._workspace);
                this.syncErrors = new SyncErrors(this._localReplica, this._remoteReplica);

                this._syncLog.Info("Checking whether we're allowed to sync..");
                Tuple<bool, string, TransferType, bool, string> syncRequestResult = null;

                try
                {
                    // A refused request starts indexing if needed. SyncRequest has already set the
                    // refusal result, and the branch below then skips the sync.
                    if (!(syncRequestResult = this.SyncRequest()).Item1)
                    {
                        this.CheckIndexAndStartIfNeeded();
                    }
                }
                catch (Exception ex)
                {
                    // A request that throws ends the run with RequestFailed, and CompleteNewSync
                    // sends no report for that result.
                    string message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                    this._syncLog.Info("SyncRequest message failed: (details in log file)");
                    NewSyncJob.log.Info("SyncRequest message failed: " + message);
                    //Failed to retrieve sync events
                    _enmSyncResult = SyncResult.RequestFailed;
                    return;
                }

                if (syncRequestResult != null)
                {
                    if (syncRequestResult.Item1)
                    {
                        ISyncClient client = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(this._workspace);                        
                        // Registers the sync under Item2 of the combined reply as its sync ID,
                        // with the remote transfer type; the finally block removes it by that ID.
                        Sync.Sync objSync = new Sync.Sync(syncRequestResult.Item2, client, this._localReplica, this._remoteReplica, false, syncRequestResult.Item3);
                        SyncManager.Instance.Add(objSync);

                        this._strSyncID = syncRequestResult.Item2;

                        try
                        {
                            this._syncLog.Info("Comparing and ordering events..");
                            // Item4 and Item5 carry the remote side's full-sync demand and its
                            // reason into the full-sync decision.
                            var eventResult = CompareAndOrderEvents(syncRequestResult.Item4, syncRequestResult.Item5);

                            // Every compared event is also kept for the legacy engine.
                            // endSyncingPath and CreateConflictSyncProblems later remove those
                            // that succeed or are persisted as conflicts.
                            this._legacySyncEvents.AddRange(eventResult.Select(d => d.Event));
                            this._newSyncChangesRetrieved = true;

                            this._syncLog.Info("Check casing..");                            
                                                        
                            this._syncLog.Info("Creating handlers..");
                            // The executor is only created after comparing succeeds, so after a
                            // failed compare _executor stays null and the finally block skips
                            // detaching it.
                            this.SetUpExecutor();
                            this._executor.AddEvents(eventResult);
                        }
                        catch (Exception e)
                        {
                            // Errors while comparing end the run as Aborted, or as
                            // ConnectionTimeOut when the connection was lost, unless the user
                            // already cancelled. A cancellation rethrown here is caught again by
                            // the outer handler, which rethrows it out of Sync, so Start records
                            // Failed.
                            this.HandleExceptionOutsideOfSync(e, SyncResult.Aborted);
                            if(this._enmSyncResult != SyncResult.CancelledByUser)
                            {
                                NewSyncJob.log.Info("An error occurred comparing and ordering events", e);
                                this._syncLog.Error("An error occurred comparing and ordering events (details in log file)");
                            }                            
                            return;
                        }

                        // Executor progress is tracked in a session keyed by UniqueId.
                        // OnProgressChanged relays it to the static progressUpdated event.
                        EtaAndProgressManager.Instance.GetSessionByGuid(this.UniqueId).ProgressAndEtaChanged += this.OnProgressChanged;

                        // Statuses return to Queued per path when a handler fails, and for all
                        // paths in Start after the run.
                        this._localReplica.ReplicaEvents.UpdateStatusForAll(SyncLib.DB.SyncStatus.Syncing);


                        // Blocks until the handlers and every retry round have run. Only after
                        // that are the collected conflicts and problems written to the vault.
                        ExecuteHandlers(this._executor);

                        // These collections were filled both while comparing and by executor
                        // callbacks; they are persisted only when the handlers completed without
                        // throwing.
                        this.CreateConflictSyncProblems();
                        this.CreateSyncProblems();
                    }
                }
            }
            catch (Exception e)
            {
                this.HandleExceptionOutsideOfSync(e, SyncResult.Failed);
            }
            finally
            {
                if (this._executor != null)
                {
                    this._executor.OnComplete -= this.endSyncingPath;
                }
                // The progress session is detached, finished and removed in that order, so no
                // further progress reaches progressUpdated from this job.
                EtaAndProgressManager.Instance.GetSessionByGuid(this.UniqueId).ProgressAndEtaChanged -= this.OnProgressChanged;
                EtaAndProgressManager.Instance.GetSessionByGuid(this.UniqueId).Finish();

                EtaAndProgressManager.Instance.RemoveSession(this.UniqueId);

                // _strSyncID is only set once a Sync has been registered, so after a refused or
                // failed request nothing is removed.
                if (!string.IsNullOrEmpty(this._strSyncID))
                {
                    SyncManager.Instance.Remove(this._strSyncID, false);
                }      

                this._syncLog.Info($"Synchronizer completed sync result: [{this._enmSyncResult}]");
            }
        }

        private void OnProgressChanged(object o, EtaAndProgressionArgsEventArgs e)
        {
            // Rounds the progression to the nearest whole number with ties to even, then converts
            // it to a byte. For example, 42.5 becomes 42 and 42.6 becomes 43.
            var progressUpdatePercentage = (byte)Math.Round(e.Progression);
            progressUpdated?.Invoke(this, new ProgressUpdatedEventArgs(progressUpdatePercentage, e.ETA));
        }

        /// <summary>
        /// Handle exceptions that are outside of the Sync, exceptions in SyncTransferTask or AbstractOperationTask are handled separately
        /// </summary>
        private void HandleExceptionOutsideOfSync(Exception pException, SyncResult pDefaultSyncResult = SyncResult.Failed)
        {
            // A user cancellation keeps its result and the exception is swallowed.
            if(_enmSyncResult == SyncResult.CancelledByUser)
            {
                //Sync Cancelled by user
                return;
            }

            // A cancellation found anywhere in the inner chain is rethrown, so it leaves Sync
            // unless the result has turned into CancelledByUser in the meantime.
            if (pException.HasInnerExceptionOfType<TaskCanceledException>(out Exception outException) ||
                pException.HasInnerExceptionOfType<CancelledReplicaComparerException>(out outException))
            {
                if (_enmSyncResult == SyncResult.CancelledByUser)
                {
                    //Sync Cancelled by user
                    return;
                }
                throw pException;
            }

            if (pException is AggregateException)
            {
                // Flatten merges nested aggregates. InnerException is then the first of the
                // flattened exceptions, and that one is classified below.
                pException = (pException as AggregateException).Flatten().InnerException;
            }

            // Local duplicate nodes reset the local index. The result is still set below by the
            // general rule.
            if (pException is DuplicateNodesException duplicateNodesException && duplicateNodesException.Origin == PathOrigin.Local)
            {
                _syncLog.Error("Local duplicate nodes detected, will schedule local Reindex.");
                _localReplica.ResetIndex();
            }

            // Only a SyncException with NoConnection maps to ConnectionTimeOut. Everything else
            // takes the caller's default: Aborted while comparing, Failed from the outer handler.
            if (pException is SyncException syncException)
            {
                if (syncException.Code == ResponseCode.NoConnection)
                {
                    _enmSyncResult = SyncResult.ConnectionTimeOut;
                }
                else
                {
                    _enmSyncResult = pDefaultSyncResult;
                }
            }
            else
            {
                _enmSyncResult = pDefaultSyncResult;
            }
        }

        private void PersistentConnection_Disconnected(string pStorageNodeURL)
        {
            // The argument is compared with the host part of the workspace's StorageApiUrl, so
            // drops of other storage nodes are ignored. That URL has to be absolute for the Uri
            // constructor.
            if (pStorageNodeURL == new Uri(this.Workspace.StorageApiUrl).Host)
            {
                NewSyncJob.log.Info("SyncClient disconnected - cancelling all pending Messaging tasks for workspace " + this._workspace.Label + " - " + this._workspace.Name);
                this._enmSyncResult = SyncResult.ConnectionTimeOut;
                // Cancelling the shared token stops the comparers and handlers of a running sync,
                // and clearing the retry map leaves no events for another retry round.
                this.m_objCancellationSource.Cancel();
                _retryPaths.Clear();

                // When no sync is busy, nothing else would report the drop, so completed and
                // finished are raised here. In legacy mode the older job reports instead.
                if (!Settings.ForceLegacySync && !this._busy)
                {
                    lock (_successEvents)
                    {
                        completed?.Invoke(this, new CompletedEventArgs(_enmSyncResult, _workspace, new List<SyncLib.DB.Models.Event>(_successEvents), _syncNotAllowedReason));
                    }
                    this.OnFinish();
                }
            }
        }

        private Tuple<bool, string, TransferType, bool, string> SyncRequest()
        {
            // The local replica is asked first. A local refusal returns at once as NoConnection,
            // without contacting the server, and with no full sync requested.
            Tuple<bool, string, TransferType> localSyncRequestResult = _localReplica.SyncRequest();
            if (!localSyncRequestResult.Item1)
            {
                _enmSyncResult = SyncResult.NoConnection;

                this._syncLog.Info("Sync not allowed by Local Replica: " + localSyncRequestResult.Item2);

                return new Tuple<bool, string, TransferType, bool, string>(localSyncRequestResult.Item1
                    , localSyncRequestResult.Item2
                    , localSyncRequestResult.Item3
                    , false
                    , string.Empty);
            }

            // Remote reply: whether sync is allowed, a message (used as the sync ID when allowed),
            // the transfer type, whether a full sync is required, and the reason.
            Tuple<bool, string, TransferType, bool, string> syncRequestResult = _remoteReplica.SyncRequest();
            if (!syncRequestResult.Item1)
            {
                // A remote refusal becomes Stalled, and CompleteNewSync sends no report for that
                // result.
                _enmSyncResult = SyncResult.Stalled;
                _syncNotAllowedReason = syncRequestResult.Item2 ?? string.Empty;

                this._syncLog.Info("Sync not allowed by Remote Replica: " + syncRequestResult.Item2);

                // If the client has nothing to send, meaning no full sync pending and no new local
                // events, the refusal is taken as being in sync and the workspace status becomes
                // synced.
                var hasUnsyncedChangesOnClient = this.Workspace.FullSyncStatus == FullSyncState.Required || this.Workspace.FullSyncStatus == FullSyncState.Busy;

                if (!hasUnsyncedChangesOnClient)
                {
                    hasUnsyncedChangesOnClient = _localReplica.GetNewEvents().Any();
                }

                if (!hasUnsyncedChangesOnClient)
                {
                    this._syncLog.Info("Remote SyncRequest reported not allowed. But there are no local events and FullSync is not required --> assume InSync");
                    this._workspace.SyncStatus = SyncState.SS_SYNCED;
                }
            }

            // The combined message becomes the sync ID in Sync. It equals the remote Item2 only
            // when the local message is empty. For example, local "" with remote "abc" gives
            // "abc", while local "x" gives "x & abc".
            string requestResultMessage = localSyncRequestResult.Item2;
            if (requestResultMessage == "")
            {
                requestResultMessage = syncRequestResult.Item2;
            }
            else
            {
                requestResultMessage += " & " + syncRequestResult.Item2;
            }

            return new Tuple<bool, string, TransferType, bool, string>(localSyncRequestResult.Item1 && syncRequestResult.Item1
                , requestResultMessage
                , syncRequestResult.Item3
                , syncRequestResult.Item4
                , syncRequestResult.Item5);
        }


        private bool RequireFullSync(bool remoteFullSyncRequired, string reason)
        {
            Tuple<bool, string> localDecision;
            // A client full-sync state of Required or Busy forces a full sync without asking
            // SyncDecider. CompareAndOrderEvents sets Busy when a full sync starts, so the
            // workspace keeps choosing full syncs while that state stays set.
            if (this.Workspace.FullSyncStatus == FullSyncState.Required || this.Workspace.FullSyncStatus == FullSyncState.Busy)
            {
                localDecision = new Tuple<bool, string>(true, "FullSyncStatus on client is set to: " + this.Workspace.FullSyncStatus.ToString());
            }
            else
            {
                localDecision = (new SyncDecider()).FullSyncRequired(Workspace.Name);
            }

            // Either side's demand is enough. When both apply, only the local reason is logged.
            if (localDecision.Item1)
            {
                this._syncLog.Info("Local full sync required: " + localDecision.Item2);
            }
            else if (remoteFullSyncRequired)
            {
                this._syncLog.Info("Remote full sync required: " + reason);
            }

            return localDecision.Item1 || remoteFullSyncRequired;
        }

        /// <summary>
        /// Compares events in the remote and local replica. Afterwards iterates the ClientEvents to determine in what order, all their commands should be exectued in.
        /// </summary>
        private List<ICompareEvent> CompareAndOrderEvents(bool remoteFullSyncRequired, string reason)
        {
            // Choosing a full sync marks the workspace Busy before comparing, so a full sync that
            // fails is chosen again as full next time through RequireFullSync.
            if (RequireFullSync(remoteFullSyncRequired, reason))
            {
                this._enmSyncType = SyncType.FullSync;
                this.Workspace.FullSyncStatus = FullSyncState.Busy;
            }
            else
            {
                this._enmSyncType = SyncType.PathsSync;
            }

            ConflictHandler conflictHandler = new ConflictHandler(_syncLog, _localReplica);
            EventOrderer orderer = new EventOrderer(this._syncLog);
            EventComparer comparer = new EventComparer(this._syncLog, this._localReplica, this._remoteReplica);
            SyncEventGatherer gatherer = new SyncEventGatherer(this._localReplica, this._remoteReplica, this._syncLog);
            // All comparison helpers share the local replica's path permissions, the job's node
            // cache and the job token.
            ReplicaComparer replicaComparer = new ReplicaComparer(this._localReplica, this._remoteReplica, this._localReplica.PermissionUpdater.PathPermissionInstance, this.nodeCache, comparer, gatherer, this._syncLog);
            InvalidCharactersFilter invalidCharactersFilter = new InvalidCharactersFilter(_localReplica.PathFactory);

            orderer.SetToken(this.m_objCancellationToken);
            gatherer.SetToken(this.m_objCancellationToken);
            comparer.SetToken(this.m_objCancellationToken);
            replicaComparer.SetToken(this.m_objCancellationToken);

            List<ICompareEvent> outEvents = new List<ICompareEvent>();

            try
            {
                // A full sync walks the whole tree from the root (null argument); a path sync only
                // collects new changes.
                if (_enmSyncType == SyncType.FullSync)
                {
                    this._syncLog?.Info("Getting ReplicaChanges for FullSync ..");
                    outEvents = replicaComparer.RecursiveState(null);
                }
                else
                {
                    this._syncLog?.Info("Getting ReplicaChanges for PathSync ..");
                    outEvents = replicaComparer.FindNewChanges(null);
                }

                // Metadata-updated events are moved to the legacy list and never reach the
                // handlers.
                var legacyEvents = outEvents.Where(e => e.Event.GetEventType() == EventType.MetadataUpdated).Select(e => e.Event);
                _legacySyncEvents.AddRange(legacyEvents);

                outEvents = outEvents.Where(e => e.Event.GetEventType() != EventType.MetadataUpdated).ToList();

                // Properties-updated events are removed before ordering, and the remaining events
                // are sorted in place.
                this.RemovePropertiesUpdatedEvents(outEvents);

                this._syncLog?.Info("Sorting events..");
                orderer.SortEvents(outEvents, this._localReplica.SyncCancellationToken);

                this._syncLog?.Debug("Filtering events with PermissionsFilter..");
                // Permission filtering runs after sorting and returns a new list.
                outEvents = this.FilterPathPermissions(outEvents);

                this._syncLog?.Debug("Filtering events with InvalidCharactersFilter..");
                // Deletions and conflicts bypass the invalid-character filter and are appended
                // after the remaining events. As a result they end up behind those events,
                // whatever the sort order placed them at.
                var conflictingAndUploadEvents = outEvents.Where(c => c.Event.GetEventType() == EventType.Deleted || c.IsConflict).ToList();
                outEvents = outEvents.Where(c => c.Event.GetEventType() != EventType.Deleted && !c.IsConflict).ToList();

                var resultFilter = invalidCharactersFilter.Filter(outEvents);
                outEvents = resultFilter.RemainingEvents;
                outEvents.AddRange(conflictingAndUploadEvents);

                // Filtered events become InvalidCharacters problems. Paths reported without an
                // event are queued as directory problems whose event does not need to exist.
                if (resultFilter.FilteredEvents.Any() || resultFilter.FilterResultsWithoutEvent.Any())
                {
                    this._syncLog?.Debug($"Creating SyncProblems for {resultFilter.FilteredEvents.Count} events with Invalid Characters..");
                    resultFilter.FilteredEvents.ForEach(ic => this.createSyncProblem(ic.Event, SyncError.InvalidCharacters));
                    resultFilter.FilterResultsWithoutEvent.ForEach(p =>
                    {
                        // The choice depends on whether the archive holds a directory node at the
                        // path: a node gives File, no node gives Folder.
                        SyncPathType pathType = SyncPathType.File;

                        if (!_localReplica.Archive.TryGetDirectoryNode(p, out _))
                        {
                            pathType = SyncPathType.Folder;
                        }

                        AddSyncProblem(new SyncProblemInfo(p, pathType, NodeType.Directory, false), SyncError.InvalidCharacters);
                    });
                }

                this._syncLog?.Debug("Handling conflicts for events..");
                // Conflicts found here, auto-solved or not according to settings, join the same
                // conflict queue as conflicts raised by the executor.
                conflictHandler.HandleConflicts(outEvents, Settings.AutoSolveConflicts)
                    .ForEach(c => this.createConflictSyncProblem(c));

                this._syncLog.Info($"{outEvents.Count} total change(s) found.");

                return outEvents;
            }
            catch (Exception e)
            {
                // Cancellation causes, and a SyncException with BadGateway, cancel the job as
                // Aborted without the legacy job; any other SyncException is only logged. In every
                // case the result becomes Aborted and the exception is rethrown to Sync.
                if (e.HasInnerExceptionOfType<TaskCanceledException>(out Exception outException)
                 || e.HasInnerExceptionOfType<OperationCanceledException>(out outException)
                 || e.HasInnerExceptionOfType<CancelledReplicaComparerException>(out outException)
                 || e.HasInnerExceptionOfType<SyncException>(out outException))
                {
                    this._syncLog.Error("Cancelled retrieving events: (details in log file)");
                    log.Error("Cancelled retrieving events: " + outException.Message);

                    if (outException is SyncException)
                    {
                        if ((outException as SyncException).Code == ResponseCode.BadGateway)
                        {
                            this.Cancel(SyncResult.Aborted, false);
                        }

                    }
                    else
                    {
                        this.Cancel(SyncResult.Aborted, false);
                    }
                }

                _enmSyncResult = SyncResult.Aborted;
                NewSyncJob.log.Error("Fatal error when retrieving events: ", e);
                this._syncLog.Error("Fatal error when retrieving events:  (details in log file)");
                throw;
            }
        }

        private List<ICompareEvent> FilterPathPermissions(List<ICompareEvent> pEvents)
        {
            var removedEvents = new List<ICompareEvent>();
            var pathEvents = pEvents.Where(e => e.Event.GetSyncType() == SyncPathType.File).ToList();

            // With no file-type events there is nothing to check, so permissions are not loaded at
            // all.
            if (pathEvents.Count == 0)
            {
                return pEvents;
            }

            // Invalid permissions are reloaded once. If they are still invalid, the job is
            // cancelled as Failed, including the legacy job, and the exception aborts comparing.
            if (!this._localReplica.PermissionUpdater.IsValid())
            {
                this._localReplica.PermissionUpdater.Load();

                if (!this._localReplica.PermissionUpdater.IsValid())
                {
                    this.Cancel(SyncResult.Failed, true);
                    this._syncLog.Error($"Fatal error permissions are invalid try to reload if this persists try checking for server messages");
                    throw new Exception("Failed to load the Path permissiosn for Workspace:" + this.Workspace.Name);
                }
            }

            IPathPermissions pathPermissions = this._localReplica.PermissionUpdater.PathPermissionInstance;


            if (pathPermissions.HighestAccessTypeForAllPaths().Any(p => p.Value == AccessType.None))
            {
                foreach (var evnt in pathEvents)
                {
                    if (pathPermissions.HighestAccessType(this._localReplica.PathFactory.CreateRelativePath(evnt.Event.Path)) != AccessType.None
                        && !evnt.Event.IsRevertEvent)
                    {
                        pEvents.Remove(evnt);
                        removedEvents.Add(evnt);
                    }
                }

           }
            else
            {
                removedEvents = pathEvents.Where(e => !e.Event.IsRevertEvent).ToList();
            }

            foreach (var e in removedEvents)
            {
                this._localReplica.ReplicaEvents.Delete(e.Event.Path, SyncPathType.File);
            }


            pEvents = pEvents.Except(removedEvents).ToList();

            return pEvents;
        }

        /// <summary>
        /// Remove the properties updated events that are already recorded on the client as generic propupdated events
        /// </summary>
        /// <param name="replicaChanges"></param>
        private void RemovePropertiesUpdatedEvents(List<ICompareEvent> replicaChanges)
        {
            try
            {
                // The events are first removed from the stored replica events, then from the
                // caller's list in place. An exception is only logged at debug level, and any
                // events not yet removed stay in the list.
                List<ICompareEvent> propUpdatedChanges = replicaChanges.Where(r => r.Event.GetEventType() == EventType.PropertiesUpdated).ToList();
                _localReplica.ReplicaEvents.RemoveRange(propUpdatedChanges.Select(r => r.Event).ToList());

                // 1. remove all the propertiesupdated events from the continuing operations list
                propUpdatedChanges.ForEach
                    (
                        (p) =>
                            {
                                replicaChanges.Remove(p);
                            }
                    );
            }
            catch (Exception e)
            {
                this._syncLog?.Debug("An error occurred while trying to remove PropertiesUpdated events. These events will remain and will be handled by not performing any action for them.", e);
            }
        }

        private void SetUpExecutor()
        {
            // The executor gets the job token. IsFullSync follows the chosen sync type, and both
            // handler factories are the shared instances.
            this._executor = new EventHandlerExecutor(this._syncLog, this._localReplica, this._remoteReplica, this.nodeCache, this, this.m_objCancellationSource.Token)
            {
                IsFullSync = this._enmSyncType == SyncType.FullSync,
                SyncHandlerFactory = SyncHandlerFactory.Instance,
                SyncHandleActionFactory = SyncHandleActionFactory.Instance
            };
            // Executor conflicts join the same queue as the conflicts found while comparing.
            this._executor.OnConflict += (o, e) =>
            {
                _syncLog.Info("Conflict detected: " + e.Event.Event.Path);
                this.createConflictSyncProblem(e.Event);
            };
            // A failed path becomes a sync problem, unless it is a directory delete refused as not
            // empty; that case cancels the job and requests a full sync instead.
            this._executor.OnFailedPath += (o, e) =>
            {
                _syncLog.Info("failed path detected: " + e.FailedEvent.Path);
                if (CancelAndFullSyncIfRemoteDirectoryNotEmpty(e))
                {
                    //Cancelled with value set by CancelAndFullSyncIfRemoteDirectoryNotEmpty
                    return;
                }

                this.createSyncProblem(e.FailedEvent, e.Error);
            };
            // Server response codes reported by handlers go to HandleSpecialException, which
            // decides between retrying, recording an error, queuing a problem or cancelling.
            this._executor.OnSpecialException += HandleSpecialException;
            // endSyncingPath sees every handler result; Sync detaches it in its finally block.
            this._executor.OnComplete += this.endSyncingPath;
        }

        /// <summary>
        /// DDSS-417, server reports directory is not empty while sending a delete.
        /// A though this might never occur...
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CancelAndFullSyncIfRemoteDirectoryNotEmpty(SyncHandleErrorEventArgs e)
        {
            // Applies only to a directory delete that failed with DirectoryNotEmptyOnDelete. The
            // workspace is marked for a full sync, the tracked delete is dropped, and the job
            // cancels itself as CancelledByUser while the legacy job keeps running.
            if(e.Error == SyncError.DirectoryNotEmptyOnDelete
                && e.FailedEvent.GetEventType() == EventType.Deleted
                && e.FailedEvent.GetNodeType() == NodeType.Directory)
            {
                Workspace.FullSyncStatus = FullSyncState.Required;
                //remove delete event from tracker, but not from sync
                _localReplica.ReplicaChanges.DeleteEvent(e.FailedEvent.Path);
                // A background reindex starts when the event is folder-type or a downward sync.
                if (e.FailedEvent.GetSyncType() == SyncPathType.Folder || e.FailedEvent.GetSyncDirection() == SyncDirection.DownwardSync)
                {
                    _indexer.IndexAsync();
                }
                Cancel(SyncResult.CancelledByUser, false);
                return true;
            }

            return false;
        }

        private void ExecuteHandlers(EventHandlerExecutor executor)
        {
            // Both modes are followed by RetryPaths, which can call back into this method. Each
            // retry round therefore runs the same executor again with the retry events added.
            if (Settings.ExecuteSyncHandlersAsync)
            {
                executor.ExecuteAsync();
            }
            else
            {
                executor.Execute();
            }

            this.RetryPaths(executor);
        }

        private void RetryPaths(EventHandlerExecutor executor)
        {
            // Retries happen only after a run that is OK, Error or NotAllowed; any other result
            // drops all pending retries.
            if (new[] { SyncResult.OK, SyncResult.Error, SyncResult.NotAllowed }.Contains(this._enmSyncResult))
            {
                if (this._retryPaths.Count > 0)
                {
                    // An Error result is reset to OK before the round. A retry that then succeeds
                    // leaves the run OK, while a failure in the round sets Error again through
                    // endSyncingPath.
                    if (this._enmSyncResult == SyncResult.Error)
                    {
                        this._enmSyncResult = SyncResult.OK;
                    }

                    this.GetCurrentEventsForRetryPaths();

                    List<ICompareEvent> list = new List<ICompareEvent>();
                    foreach (SyncLib.DB.Models.Event pair in this._retryPaths.Keys)
                    {
                        // Each retry is wrapped in a fresh CompareEvent built from the stored
                        // event, and its path is marked Syncing again.
                        list.Add(new CompareEvent(pair));
                        this._localReplica.ReplicaEvents.UpdateStatus(pair.Path, SyncLib.DB.SyncStatus.Syncing);
                    }
                    if (list.Count == 0)
                    {
                        return;
                    }

                    executor.AddEvents(list);

                    this._syncLog.Info("Starting follow-up sync to retry " + list.Count.ToString() + " events...");

                    // delay sync retry to account for local save delays if a file was recently renamed e.g.
                    Task.Delay(5000, this.m_objCancellationToken).Wait(this.m_objCancellationToken);

                    // Runs the round after the five-second delay, and the round calls back into
                    // this method. Entries leave the map on success, on a failure that finds the
                    // count at 0, or when a result outside OK, Error and NotAllowed clears them.
                    this.ExecuteHandlers(executor);
                }
            }
            else
            {
                this._retryPaths.Clear();
            }
        }

        /// <summary>
        /// Within syncing, events may be normalized and the stored sync trackers may hold outdated information and may cause retry failures, as the handlers rely on the sync trackers for local event info..
        /// </summary>
        private void GetCurrentEventsForRetryPaths()
        {
            // Each retry event stays the same object but takes the event type and sync direction
            // of the stored change with the same path key and sync type. Events without such a
            // match are kept unchanged, and the map is rebuilt from a copy that keeps every retry
            // count.
            ConcurrentDictionary<SyncLib.DB.Models.Event, int> temp = new ConcurrentDictionary<SyncLib.DB.Models.Event, int>();

            foreach (var item in this._retryPaths)
            {
                var syncEvent = item.Key;
                SyncPathType syncPathtype = syncEvent.GetSyncType();

                var localReplicaEvents = _localReplica.ReplicaChanges.GetEventsFormPathKeys(new List<string>() { item.Key.PathKey });
                var correctSyncTypeEvent = localReplicaEvents.FirstOrDefault(e => e.GetSyncType() == syncPathtype);

                if(correctSyncTypeEvent != null)
                {
                    syncEvent.GetHashCode();
                    syncEvent.SetEventType(correctSyncTypeEvent.GetEventType());
                    syncEvent.SetSyncDirection(correctSyncTypeEvent.GetSyncDirection());
                    syncEvent.GetHashCode();
                }

                temp.TryAdd(item.Key, item.Value);
            }

            this._retryPaths.Clear();
            foreach (var item in temp)
            {
                this._retryPaths.TryAdd(item.Key, item.Value);
            }
       }

        private void startSyncingPath(SyncLib.DB.Models.Event pEvent)
        {
        }

        private void endSyncingPath(object sender, SyncHandleEventArgs pResultArgs)
        {
            // A successful handler deletes the tracked change, clears a retry for the event, takes
            // it off the legacy list and records it as a success.
            if (pResultArgs.Code == SyncHandleResult.OK)
            {
                _localReplica.ReplicaChanges.DeleteEvent(pResultArgs.Event.Event);
                
                // The path test only guards the removal. TryRemove matches by event key, so a
                // retry entry for the same path under an event that does not equal this one stays
                // in the map.
                if (_retryPaths.Keys.Select(k => k.Path).Contains(pResultArgs.Event.Event.Path))
                {
                    _retryPaths.TryRemove(pResultArgs.Event.Event, out _);
                }

                
                this._legacySyncEvents.Remove(pResultArgs.Event.Event);
                lock (_successEvents)
                {
                    this._successEvents.Add(pResultArgs.Event.Event);
                }
            }
            else
            {
                // A sync-database error always sets ClientNodeNotIndexed, which also stops further
                // retry rounds. Other failures set Error unless the run already timed out or was
                // cancelled by the user.
                if(pResultArgs.Code == SyncHandleResult.ErrorSyncDb)
                {
                    _enmSyncResult = SyncResult.ClientNodeNotIndexed;
                }
                else if (this._enmSyncResult != SyncResult.ConnectionTimeOut && this._enmSyncResult != SyncResult.CancelledByUser)
                {
                    this._enmSyncResult = SyncResult.Error;
                }
                
                // The failed path goes back to Queued and its stored events are normalized; a
                // normalization failure is only logged.
                this._localReplica.ReplicaEvents.UpdateStatus(pResultArgs.Event.Event.Path, SyncLib.DB.SyncStatus.Queued);

                try
                {
                    this._localReplica.ReplicaEvents.NormalizeExistingPathEvents(pResultArgs.Event.Event);
                }
                catch (Exception e)
                {
                    this._syncLog.Error($"Failed to normalize events for failed path \"{pResultArgs.Event.Event.Path}\", ErrorCode: {pResultArgs.Code} --> {e.Message}");
                }
            }
        }

        private void HandleSpecialException(object sender, SyncHandleSpecialExceptionEventArgs e)
        {
            // shortCircuitCGD is true for file-type events and for bidirectional syncs, and it is
            // passed to SyncErrors with every recorded error.
            bool shortCircuitCGD = e.FailedEvent.GetSyncType() == SyncPathType.File
                                    || e.FailedEvent.GetSyncDirection() == SyncDirection.Bidirectional;

            switch (e.Code)
            {
                // Conflict and lock responses are recorded and retried. A response that finds the
                // retry count already at 0 becomes a FileChanged or ItemLocked problem instead,
                // and the retry entry is dropped.
                case ResponseCode.Conflict:
                case ResponseCode.ItemLocked:
                    this.syncErrors.AddError(_localReplica.PathFactory.CreateFromRelativePath(e.FailedEvent.Path), e.Code, shortCircuitCGD);
                    if (this._retryPaths.Keys.Contains(e.FailedEvent) && this._retryPaths[e.FailedEvent] == 0)
                    {
                        SyncError failedType = SyncError.ConcurrencyErrorOnFile;
                        if (e.Code == ResponseCode.Conflict)
                        {
                            failedType = SyncError.FileChanged;
                        }
                        else if (e.Code == ResponseCode.ItemLocked)
                        {
                            failedType = SyncError.ItemLocked;
                        }

                        this.createSyncProblem(e.FailedEvent, failedType);

                        this._retryPaths.TryRemove(e.FailedEvent, out _);

                        return;
                    }

                    this.AddRetryEvent(e.FailedEvent);
                    break;
                // The same retry scheme applies to not-found, newer-path and non-empty-directory
                // responses, with the problem type taken from Converter.
                // CheckSyncErrorsOnNewSyncJobFinish later turns these recorded codes into a
                // full-sync request.
                case ResponseCode.NotFound:
                case ResponseCode.PathIsNewer:
                case ResponseCode.DirectoryNotEmpty:
                    this.syncErrors.AddError(_localReplica.PathFactory.CreateFromRelativePath(e.FailedEvent.Path), e.Code, shortCircuitCGD);
                    if (this._retryPaths.Keys.Contains(e.FailedEvent) && this._retryPaths[e.FailedEvent] == 0)
                    {
                        SyncError failedType = Converter.ConvertResponseCodeToSyncError(e.Code);
                        this.createSyncProblem(e.FailedEvent, failedType);
                        this._retryPaths.TryRemove(e.FailedEvent, out _);
                        return;
                    }

                    this.AddRetryEvent(e.FailedEvent);
                    break;
                // Only recorded here. After the run, CheckSyncErrorsOnNewSyncJobFinish turns it
                // into a full-sync request.
                case ResponseCode.AuthenticationFailed:
                    this.syncErrors.AddError(_localReplica.PathFactory.CreateFromRelativePath(e.FailedEvent.Path), e.Code, shortCircuitCGD);
                    break;
                // The first subtree error cancels the job and the legacy job; later ones find
                // CancelledByUser and do nothing.
                case ResponseCode.SubTreeException:
                    if (this._enmSyncResult != SyncResult.CancelledByUser)
                    {
                        Cancel(SyncResult.CancelledByUser, true);
                    }

                    break;
                // A lost connection cancels without touching the legacy job and sets a sync
                // warning; the result becomes ConnectionTimeOut.
                case ResponseCode.NoConnection:
                    Cancel(SyncResult.ConnectionTimeOut, false);

                    this._workspace.SyncStatus = SyncState.SS_SYNCWARN;
                    break;
                // Unauthorized, Forbidden and Locked responses all cancel both this job and the
                // legacy job as CancelledByUser.
                case ResponseCode.Unauthorized:
                    Cancel(SyncResult.CancelledByUser, true);
                    break;
                case ResponseCode.Forbidden:
                    Cancel(SyncResult.CancelledByUser, true);
                    break;
                case ResponseCode.Locked:
                    Cancel(SyncResult.CancelledByUser, true);
                    break;
                // The path is built through GetIPathFromRelativePath, and
                // CheckSyncErrorsOnNewSyncJobFinish repairs parent-not-found paths after the run.
                case ResponseCode.ParentNotFound:
                    this.syncErrors.AddError(_localReplica.GetIPathFromRelativePath(e.FailedEvent.Path), e.Code, shortCircuitCGD);
                    break;
                default:
                    break;
            }
        }

        private void createSyncProblem(SyncLib.DB.Models.Event pEvent, SyncError errorType)
        {
            // A null event is ignored. Concurrency errors follow the retry scheme, retrying until
            // the count is 0 and then queuing a problem; every other error type is queued at once.
            if (pEvent != null)
            {
                if (errorType == SyncError.ConcurrencyErrorOnFile)
                {
                    if (this._retryPaths.Keys.Contains(pEvent) && this._retryPaths[pEvent] == 0)
                    {
                        var info = new SyncProblemInfo(_localReplica.PathFactory.CreateFromRelativePath(pEvent.Path)
                            , pEvent.GetSyncType()
                            , pEvent.GetNodeType()
                            , true);

                        AddSyncProblem(info, errorType);

                        _retryPaths.TryRemove(pEvent, out _);

                        return;
                    }

                    this.AddRetryEvent(pEvent);
                }
                else
                {
                    var info = new SyncProblemInfo(_localReplica.PathFactory.CreateFromRelativePath(pEvent.Path)
                        , pEvent.GetSyncType()
                        , pEvent.GetNodeType()
                        , true);

                    AddSyncProblem(info, errorType);
                }
            }
        }

        private bool AddSyncProblem(SyncProblemInfo info, SyncError pErrorType)
        {
            // Returns false when equal problem info is already queued, and the first error type is
            // kept.
            return _syncProblemsToCreate.TryAdd(info, pErrorType);
        }

        private void CreateSyncProblems()
        {
            foreach (KeyValuePair<SyncProblemInfo, SyncError> info in _syncProblemsToCreate)
            {
                // Problems that need an event are skipped if no stored replica event remains for
                // the path key. The origin is Remote when the recorded type is Folder and Local
                // otherwise.
                bool createProblemEvent = info.Key.EventNeedsToExist
                    ? _localReplica.ReplicaEvents.GetAllByPathKey(info.Key.Path.Key).Any()
                    : true;

                if (createProblemEvent)
                {
                    var pathOrigin = info.Key.SyncDirection == SyncLib.DB.SyncPathType.Folder ? PathOrigin.Remote : PathOrigin.Local;

                    _syncProblems.AddSyncProblem(info.Key.Path, info.Key.NodeType, info.Value, pathOrigin);
                }
            }
        }

        private void createConflictSyncProblem(SyncLib.Client.Syncing.ICompareEvent compareEvent)
        {
            SyncLib.DB.Models.Event pEvent = compareEvent.Event;

            // Nothing is queued while no replica is registered for the workspace name.
            if (ReplicaManager.Get(this.Workspace.Name) == null)
            {
                return;
            }

            // An event for which the ignore filter returns nothing is dropped without recording a
            // conflict.
            bool result = _localReplica.IgnoreFilter.Filter(
                new List<SyncLib.DB.Models.Event>() { pEvent }
                , e => e.Path, FilterMode.Inclusive).ToList().Count > 0;

            if (!result)
            {
                return;
            }

            // Any kept conflict sets NotAllowed, which OnFinish and RetryPaths still accept as a
            // finished run and which the sync report carries.
            _enmSyncResult = SyncResult.NotAllowed;

            try
            {
                IPath path = _localReplica.PathFactory.CreateFromRelativePath(pEvent.Path);

                List<INodeInfo> remoteNode = new List<INodeInfo>();

                // The remote node is fetched only when the remote side did not delete the item, so
                // a remote deletion compares against a null remote node.
                if (compareEvent.ConflictTypes.RemoteEventType != EventType.Deleted)
                {
                    _remoteReplica.GetNodes(new List<IPath>() { path }, out remoteNode, out var _);
                }

                INodeInfo remoteNodeSingle = remoteNode.FirstOrDefault<INodeInfo>();

                ConflictInfo conflictInfo;
                if (pEvent.GetNodeType() == NodeType.Directory)
                {
                    _localReplica.TryGetDirectoryNode(path, out var localFolderNode);
                    
                    conflictInfo = new ConflictInfo(localFolderNode, remoteNodeSingle as IDirectoryNode, compareEvent);
                }
                else
                {
                    _localReplica.TryGetFileNode(path, out var localFileNode);

                    // For files, the first remote node of type File is used. For directories, it
                    // is the first node of any type, cast to a directory node.
                    conflictInfo = new ConflictInfo(localFileNode, remoteNode.FirstOrDefault(n => n.Type == NodeType.File) as IFileNode, compareEvent);
                }

                if (conflictInfo != null)
                {
                    this._syncLog.Info("-> New conflict added " + conflictInfo.DisplayFileName + Environment.NewLine
                        + "\tLocal\t " + conflictInfo.LocalTostring() + Environment.NewLine
                        + "\tRemote\t " + conflictInfo.RemoteToString());

                    this._conflictsToCreate.TryAdd(pEvent, conflictInfo);
                }
            }
            catch (Exception e)
            {
                // A failure while building the conflict marks the run Failed, which also stops
                // retry rounds.
                this._enmSyncResult = SyncResult.Failed;
                log.Error("Failed to create a conflict problem", e);
                this._syncLog.Error("Failed to create a conflict problem: (details in log file)");
            }
        }

        private void CreateConflictSyncProblems()
        {
            foreach (var item in this._conflictsToCreate)
            {
                SyncLib.DB.Models.Event syncEvent = item.Key;
                ConflictInfo info = item.Value;

                IPath path = _localReplica.PathFactory.CreateFromRelativePath(syncEvent.Path);

                // A timestamp that does not parse stays DateTime.MinValue, because TryParse sets
                // the default value on failure.
                var localDateStamp = DateTime.MinValue;
                var remoteDateStamp = DateTime.MinValue;
                
                DateTime.TryParse(info.LocalDstamp, out localDateStamp);
                DateTime.TryParse(info.RemoteDstamp, out remoteDateStamp);

                _syncProblems.AddConflictSyncProblem(path
                                                        , syncEvent.GetNodeType()
                                                        , info.LocalEventEnum
                                                        , info.RemoteEventEnum
                                                        , info.LocalSize
                                                        , info.RemoteSize
                                                        , localDateStamp
                                                        , remoteDateStamp);

                // Once a conflict is persisted, its event is taken off the legacy list.
                this._legacySyncEvents.Remove(syncEvent);
            }
        }

        private void AddRetryEvent(SyncLib.DB.Models.Event pFailedEvent)
        {
            // Every failure requeues the path. The first failure stores
            // Settings.MaxFilePathSyncErrorCount, or 3 if reading it throws, and each later
            // failure lowers it by one; callers queue a problem when a failure finds it at 0. With
            // 3, a path runs five times: failures store 3, 2, 1, 0, and the fifth failure creates
            // the problem.
            _localReplica.ReplicaEvents.UpdateStatus(pFailedEvent.Path, SyncLib.DB.SyncStatus.Queued);

            if (this._retryPaths.Keys.Contains(pFailedEvent))
            {
                this._retryPaths[pFailedEvent] = this._retryPaths[pFailedEvent] - 1;
                return;
            }
            int failureRetryCount = 3;
            try
            {
                failureRetryCount = Settings.MaxFilePathSyncErrorCount;
            }
            catch
            {
            }
            this._retryPaths.TryAdd(pFailedEvent, failureRetryCount);
        }

        private void CompleteNewSync()
        {
            // No report is sent after a timeout, no connection, a stalled request or a failed
            // request. Every other result, including cancellations, is reported.
            if (this._enmSyncResult != SyncResult.ConnectionTimeOut && this._enmSyncResult != SyncResult.NoConnection && this._enmSyncResult != SyncResult.Stalled && this._enmSyncResult != SyncResult.RequestFailed)
            {
                try
                {
                    double eventReportDstamp = this._remoteReplica.SyncReport(
                        (Sync.SyncResult)Enum.Parse(typeof(Sync.SyncResult), this._enmSyncResult.ToString()),
                        (Sync.SyncType)Enum.Parse(typeof(Sync.SyncType), this._enmSyncType.ToString()),
                        this._syncProblems.GetAll().Select((p) => p.GetMessagingSyncProblem()).ToList());

                    // The value returned by the report is subtracted from the current time in
                    // seconds. For example, 90 gives a last update 90 seconds ago.
                    this.Workspace.LastUpdateDstamp = DateTime.Now.AddSeconds(-eventReportDstamp);

                    WorkspaceFactory.getInstance().Update(this.Workspace);

                    this._syncLog.Info("SyncReport delivered");

                }
                catch (Exception e)
                {
                    if (e is AggregateException)
                    {
                        this._syncLog.Error(((AggregateException)e).LogFlatten());
                    }

                    log.Error("SyncReport failed: ", e);
                    this._syncLog.Error("SyncReport failed: (details in log file)");

                    // A failed report becomes ReportFailed, which the completed event then
                    // carries.
                    this._enmSyncResult = SyncResult.ReportFailed;
                }
            }
        }

        public void Cancel(SyncResult pDesiredSyncResult = SyncResult.CancelledByUser, bool pCancelLegacySyncJob = true)
        {
            {
                // A repeated Cancel never changes the result. It forwards to the legacy job only
                // when that job is busy and cancelling it was requested, and it finishes this job
                // if it is still busy.
                if (this.m_objCancellationSource.IsCancellationRequested)
                {
                    if (this._oldSyncJob.Busy & pCancelLegacySyncJob)
                    {
                        Task.Run(() =>
                        {
                            this._syncLog.Info("Canceling SyncJob");
                            this._oldSyncJob.cancel();
                            this._syncLog.Info("Sync canceled");
                        });
                    }
                    else
                    {
                        this._syncLog.Info("NewSyncJob already cancelled with status [" + this._enmSyncResult.ToString() + "], ignoring Cancel request");
                    }
                    if (this._busy)
                    {
                        this.OnFinish();
                    }
                    return;
                }

                this._syncLog.Info("Canceling SyncJob");
                // Cancellation runs on the thread pool and is scheduled with the job token, which
                // has not been cancelled at this point.
                Task.Run(() =>
                {
                    m_objCancellationSource.Cancel();
                    if (pCancelLegacySyncJob)
                    {
                        this._oldSyncJob.cancel();
                    }
                    _retryPaths.Clear();
                    // An earlier ConnectionTimeOut is kept over the requested result. For example,
                    // a disconnect followed by a user cancel still reports a timeout.
                    if (this._enmSyncResult != SyncResult.ConnectionTimeOut) 
                    {
                        this._enmSyncResult = pDesiredSyncResult;
                    }
                    this._syncLog.Info("Sync canceled");

                    // Clears busy and raises finished here, even though the worker may do so again
                    // when it ends.
                    this.OnFinish();
                }, m_objCancellationToken);
            }

            return;
        }

        private void CheckSyncErrorsOnNewSyncJobFinish()
        {
            if (this.syncErrors == null)
            {
                return;
            }

            // For parent-not-found errors, the parents of the failed paths are recreated remotely
            // and the missing folder parents are reindexed locally.
            if (this.syncErrors.ContainsErrorCode(ResponseCode.ParentNotFound))
            {
                var (files, folders) = this.syncErrors.GetPathsForError(ResponseCode.ParentNotFound);

                var paths = ConvertToParentPathDictionary(folders, PathPrioritizerOptions.Recursive);
                var pathsFiles = ConvertToParentPathDictionary(files, PathPrioritizerOptions.Recursive);

                // Files and folders are merged and deduplicated by path key, keeping the first of
                // each key, before their parents are taken.
                var removeDuplicates = files.Concat(folders)
                                            .GroupBy(p => p.Key)
                                            .Select(g => g.First());

                var parentPaths = ConvertToParentPathDictionary(removeDuplicates, PathPrioritizerOptions.Recursive);
                var prioritizer = new PathPrioritizer(_localReplica.PathFactory);
                // Each path the prioritizer keeps gets an upward, recursive, normal-priority
                // ForceCreateRemote directory event in the replica changes.
                var pathsToUpload = prioritizer.KeepRelevantRecursivePaths(parentPaths);

                var pathsNotFound = prioritizer.KeepRelevantRecursivePaths(paths);

                var allOtherNotFound = prioritizer.KeepRelevantRecursivePaths(pathsFiles);

                foreach (IPath path in pathsToUpload)
                {
                    ClientEventInfo eventDataToSubmit = new ClientEventInfo(path, EventType.ForceCreateRemote, NodeType.Directory)
                    {
                        SyncDirection = SyncDirection.Upward,
                        HighPriority = false,
                        RecursiveMode = RecursiveMode.Recursive,
                    };

                    _localReplica.ReplicaChanges.CreateEvent(path.Relative, eventDataToSubmit);
                }


                var parentPathEvents = new List<Task>();

                if (pathsNotFound.Count != 0)
                {
                    this._syncLog?.Info("Wait for local ParentNotFound paths reindex");
                    parentPathEvents.Add(_indexer.IndexPathsAsync(pathsNotFound));
                }
                
                if (parentPathEvents.Count != 0)
                {
                    // Waits for the reindex, so it completes before the report is sent; cancelling
                    // the job token aborts the wait by exception.
                    Task.WaitAll(parentPathEvents.ToArray(), m_objCancellationToken);
                }                
            }

            // Any of these codes requests a full sync. The local index is reset only when the
            // first list of GetPathsForError, the one deconstructed as files above, holds at least
            // one path for them.
            if (this.syncErrors.ContainsErrorCode(ResponseCode.PathIsNewer) ||
                this.syncErrors.ContainsErrorCode(ResponseCode.NotFound) ||
                this.syncErrors.ContainsErrorCode(ResponseCode.AuthenticationFailed) ||
                this.syncErrors.ContainsErrorCode(ResponseCode.DirectoryNotEmpty))
            {
                Workspace.FullSyncStatus = FullSyncState.Required;

                var pathIsNewerResult = this.syncErrors.GetPathsForError(ResponseCode.PathIsNewer);
                var notFoundResult = this.syncErrors.GetPathsForError(ResponseCode.NotFound);
                var authenticationFailedResult = this.syncErrors.GetPathsForError(ResponseCode.AuthenticationFailed);
                var directoryNotEmptyResult = this.syncErrors.GetPathsForError(ResponseCode.DirectoryNotEmpty);

                List<IPath> allRemotePaths = pathIsNewerResult.Item1;
                allRemotePaths.AddRange(notFoundResult.Item1);
                allRemotePaths.AddRange(authenticationFailedResult.Item1);
                allRemotePaths.AddRange(directoryNotEmptyResult.Item1);
                if (allRemotePaths.Count > 0)
                {
                    _localReplica.ResetIndex();
                }
            }
        }

        private Dictionary<IPath, PathPrioritizerOptions> ConvertToParentPathDictionary(IEnumerable<IPath> pPaths, PathPrioritizerOptions pPathPrioritizerOptions)
        {
            // Maps each distinct parent to the same option, so siblings share one entry. For
            // example, a/b and a/c both give a.
            Dictionary<IPath, PathPrioritizerOptions> result = new Dictionary<IPath, PathPrioritizerOptions>();
            foreach (IPath p in pPaths)
            {
                if (!result.ContainsKey(p.Parent))
                {
                    result.Add(p.Parent, pPathPrioritizerOptions);
                }
            }
            return result;
        }

        private string FindParentPathNotInIndex(string relativePath)
        {
            // Walks the parent of a relative path from the replica root downward and returns the
            // first prefix, with a trailing separator, that has no directory node. It returns
            // empty if all prefixes exist. For example, with x/y/z.txt, x indexed and x/y not, it
            // returns x/y followed by the separator.
            IClientLocalReplica clientLocalReplica = ReplicaManager.Get(this.Workspace.Name);

            string normalizedLocalReplicaRootPath = clientLocalReplica.Root.Path.Absolute;

            var parentPath = IO.Path.PathHelper.GetParent(IO.Path.PathHelper.NormalizeAbsolutePath(normalizedLocalReplicaRootPath + Path.DirectorySeparatorChar + relativePath));
            var parentPathComponents = IO.Path.PathHelper.GetRelativePath(clientLocalReplica.Root.Path.Absolute, parentPath).Split('/', '\\').Where(p => !string.IsNullOrEmpty(p)).ToList();
            var compareParentPath = string.Empty;

            for (int i = 0; i < parentPathComponents.Count; i++)
            {
                compareParentPath += string.Format("{0}{1}", parentPathComponents[i], Path.DirectorySeparatorChar);

                IPath iParentPathFromRelative = _localReplica.PathFactory.CreateFromRelativePath(compareParentPath);
                if (!clientLocalReplica.TryGetDirectoryNode(iParentPathFromRelative, out _))
                {
                    return compareParentPath;
                }
            }

            return string.Empty;
        }
    }
}
