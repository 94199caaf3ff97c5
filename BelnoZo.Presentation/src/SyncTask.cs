/*
 * Collects what one sync run of a workspace needs and reacts to the sync job's events for that
 * run. fetchAsync picks an account on the main thread and sends a sync request API task.
 * fetchLocalData fills the private fields that the ISyncInfo properties expose: ignore patterns,
 * selected events and path names, sync type and direction, tunnel proxy and credentials. Assigning
 * SyncJob subscribes the handlers. The start and per-path handlers mark replica events BUSY. The
 * completion handler deletes or resets those events, updates workspace state and sync problems,
 * may schedule a follow-up sync, and always ends by calling onFinished on the job. _enmSyncType,
 * _enmSyncDirection and _lstSyncPaths are written by the fetch methods and read by the job
 * handlers, so fetching has to come before the job raises events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Client.Problems.Sync;
using ErrorHandling;
using IO;
using Logging;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.Syncing;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Helper;
using BelnoZo.Presentation.Notifications;
using SyncLib.Client.Replica;
using SyncLib.Client.Syncing;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using Threading;
using LogCode = ErrorHandling.LogCode;
using Sync;
using Utilities;
// The sync info the business layer's scheduler takes (065 ISyncInfo) and the kinds it, the sync job and the events name.
using ISyncInfo = BelnoZo.Business.Syncing.ISyncInfo;
using SyncType = Sync.SyncType;
using SyncResult = Sync.SyncResult;
using SyncDirection = SyncLib.DB.SyncDirection;
using SyncPathType = SyncLib.DB.SyncPathType;
using ErrorEventArgs = BelnoZo.Business.Syncing.ErrorEventArgs;

namespace BelnoZo.Presentation
{
    public partial class SyncTask : ISyncInfo
    {
        /// <summary>
        /// The workspace this task syncs. The job handlers update its SyncStatus, FullSyncStatus,
        /// SyncErrorCount and Progress.
        /// </summary>
        public Workspace Ws { get; private set; }
        /// <summary>
        /// Pending-event store for the workspace. The handlers mark its events BUSY when a run
        /// starts and delete or reset them when the run ends.
        /// </summary>
        public IClientLocalReplica LocalSyncReplica { get; private set; } = null;
        #region

        /// <summary>
        /// The sync report at completion is only sent when this token is not blank.
        /// </summary>
        private string _strSyncToken = string.Empty;
        private string _strSTunnelHostname = string.Empty;
        private string _strRemoteAccount = string.Empty;
        private string _strRemotePath = string.Empty;
        private string _strSTunnelCert = string.Empty;
        /// <summary>
        /// Tunnel port, 443 unless replaced before the sync reads it.
        /// </summary>
        private Int32 _intSTunnelPort = 443;
        private string _strName = string.Empty;
        private Version _vsnSoftwareVersion = new Version();
        /// <summary>
        /// Starts as a random Guid; fetchLocalData replaces it with Settings.LocationID.
        /// </summary>
        private Guid _gidLocationID = Guid.NewGuid();
        private string _strArchiveDir = string.Empty;
        private string _strHomeDir = string.Empty;
        private string _strLocalHostName = string.Empty;
        private string _strLocalFolder = string.Empty;
        private string _strLocalRootAlias = string.Empty;
        private string _strLogDir = string.Empty;
        private BelnoZo.Business.Syncing.ISyncJob _objSyncJob;
        private Synchronizer _objSynchronizer = null;
        /// <summary>
        /// Account used for the run. fetchAsync prefers one with write access and falls back to the
        /// one with the highest permissions.
        /// </summary>
        private Account _objAccount = null;
        private LocalReplica _objLocalReplica = null;
        /// <summary>
        /// Events selected for this run. It is null until fetchLocalData runs, and a null or empty
        /// list makes the SyncType property report FULL.
        /// </summary>
        private List<Event> _lstSyncPaths = null;
        /// <summary>
        /// Internal sync type chosen by the fetch methods. The job handlers read this field
        /// directly, not the SyncType property.
        /// </summary>
        private SyncType _enmSyncType = Sync.SyncType.NEWER;
        /// <summary>
        /// Set only by SetVerificationSyncInfo. Path selection then uses the given events, and
        /// completion keeps only their paths when it counts what is left.
        /// </summary>
        private bool _verificationSync;
        private List<Event> _verificationSyncEvents;
        private Sync.SyncType _verificationSyncType;
        /// <summary>
        /// When this is WRITE, fetchLocalData forces the direction to SERVER_TO_CLIENT after the
        /// paths have been chosen.
        /// </summary>
        private WorkspaceAccessType _enmWorkspaceAccessType = WorkspaceAccessType.OWNER;
        private string _strSTunnelCertPwd;
        /// <summary>
        /// Any direction other than BOTH at completion schedules a follow-up sync, so one-way runs
        /// are followed by further runs.
        /// </summary>
        private SyncDirection _enmSyncDirection = SyncDirection.BOTH;
        private string _strSynchronizerRemoteHostname = string.Empty;
        private string _strRootAlias = string.Empty;
        /// <summary>
        /// Unison ignore patterns, built by fetchLocalData. IgnorePaths calls ToArray on it, so it
        /// may only be read after that fetch has set it.
        /// </summary>
        private List<string> _lstIgnorePaths = null;
        private bool _blnSyncRequired = false;
        private bool _blnSyncAllowed = false;
        /// <summary>
        /// Path names produced by PathOptimizer from the selected events; these are what SyncPaths
        /// hands out.
        /// </summary>
        private List<string> _lstSyncPathFileNames = null;
        private WebProxy _objSTunnelProxy = null;
        private bool _blnSTunnelSNI = false;
        #endregion
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncTask));

        #region events
        /// <summary>
        /// fetchAsync raises this when no account with permissions is logged on, since no sync
        /// request is sent in that case.
        /// </summary>
        public event completeDel fetchCompleted;
        #endregion

        #region constructors
        /// <summary>
        /// Builds the Authenticator from the offline events of the vault found by the workspace
        /// name. The vault is therefore looked up once, when the task is constructed.
        /// </summary>
        public SyncTask(Workspace pWorkspace, IClientLocalReplica pLocalSyncReplica)
        {
            Ws = pWorkspace;
            _strName = Ws.Name;
            LocalSyncReplica = pLocalSyncReplica;
            Authenticator = new SyncAuthentication(VaultManager.GetVault(pWorkspace.Name).OfflineEvents);
        }
        #endregion

        /// <summary>
        /// Looks the singleton up again on every access instead of keeping a reference.
        /// </summary>
        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }

        private Workspace Workspace { get { return Ws; } }

        #region interface ISyncInfo
        public string ArchiveDir { get { return _strArchiveDir; } }
        public string HomeDir { get { return _strHomeDir; } }
        public string LocalHostname { get { return _strLocalHostName; } }
        public string LocalFolder { get { return _strLocalFolder; } }
        public string LocalRootAlias { get { return _strLocalRootAlias; } }
        public string STunnelHostname { get { return _strSTunnelHostname; } }
        public string RemoteAccount { get { return _strRemoteAccount; } }
        public string RemotePath { get { return _strRemotePath; } }
        /// <summary>
        /// Returns a copy as an array. It depends on fetchLocalData having set the list.
        /// </summary>
        public string[] SyncPaths { get { return _lstSyncPathFileNames.ToArray(); } }
        public string[] IgnorePaths { get { return _lstIgnorePaths.ToArray(); } }
        public SyncDirection SyncDirection { get { return _enmSyncDirection; } }
        public SyncType SyncType
        {
            get
            {
                // Trace: with a null or empty list the condition is true, so FULL is returned.
                // With any events, the first operand is false and the stored type is returned.
                // Example: a NEWER run whose selection ended up empty is reported as FULL.
                if (_lstSyncPaths == null || (!_lstSyncPaths.Any() && !_lstSyncPaths.Any(s => s.Path == "")))
                {
                    return SyncType.FULL;
                }

                return _enmSyncType;
            }
        }
        public string LogDir { get { return _strLogDir; } }
        public WebProxy STunnelProxy { get { return _objSTunnelProxy; } }
        public Guid LocationID { get { return _gidLocationID; } }
        public bool STunnelSNI { get { return _blnSTunnelSNI; } }
        public Version SoftwareVersion { get { return _vsnSoftwareVersion; } }
        public string Name { get { return _strName; } }
        public bool SyncRequired { get { return _blnSyncRequired; } }
        public bool SyncAllowed { get { return _blnSyncAllowed; } }
        public Int32 STunnelPort { get { return _intSTunnelPort; } }
        public string STunnelCert { get { return _strSTunnelCert; } }
        public string STunnelCertPwd { get { return _strSTunnelCertPwd; } }
        public string SyncToken { get { return _strSyncToken; } }
        public string SynchronizerRemoteHostname { get { return _strSynchronizerRemoteHostname; } }
        public string RootAlias { get { return _strRootAlias; } }

        /// <summary>
        /// Passed straight through from the workspace setting.
        /// </summary>
        public bool FastCheck { get { return Workspace.FastCheck; } }

        public ISyncAuthentication Authenticator { get; private set; }

        public BelnoZo.Business.Syncing.ISyncJob SyncJob
        {
            get { return _objSyncJob; }
            // Each assignment subscribes nine handlers to the job. started gets two of them: one
            // re-runs on the main thread for UI state, and the other runs on the job's thread to
            // mark events.
            set
            {
                _objSyncJob = value;
                this._objSyncJob.started += _objSyncJob_started_MainThread;
                this._objSyncJob.started += _objSyncJob_started;
                this._objSyncJob.progress += _objSyncJob_progress;
                this._objSyncJob.error += _objSyncJob_error;
                this._objSyncJob.noAccess += _objSyncJob_noAccess;
                this._objSyncJob.syncCompleted += _objSyncJob_completed;
                this._objSyncJob.quotaExceeded += _objSyncJob_quotaExceeded;
                this._objSyncJob.beginPath += _objSyncJob_beginPath;
                this._objSyncJob.endPath += _objSyncJob_endPath;
            }
        }

        /// <summary>
        /// When the job finishes a path, the BUSY change-events of that path are deleted so the
        /// next fetch does not select them again.
        /// </summary>
        private void _objSyncJob_endPath(object sender, string path)
        {
           LocalSyncReplica.ReplicaChanges.DeleteEventsByPathAndSyncStatus(path, SyncStatus.BUSY);
        }

        /// <summary>
        /// The path is normalized to the replica's relative form before its events are marked BUSY,
        /// so that they match the stored event paths.
        /// </summary>
        private void _objSyncJob_beginPath(object sender, string path)
        {
           LocalSyncReplica.ReplicaEvents.UpdateStatus(IO.Path.PathHelper.NormalizeRelativePath(path), SyncStatus.BUSY);
        }

        private void _objSyncJob_started_MainThread(object sender, EventArgs e)
        {
            // Thread-switch pattern: when called off the main thread, the handler queues itself on
            // the main thread with the same arguments and returns. The queued call sees no switch
            // required and does the work.
            TypeSafeAsyncThreadSwitcher<object, EventArgs> switcher = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objSyncJob_started_MainThread, sender, e);
                return;
            }

            Ws.SyncStatus = SyncState.BUSY;

            // REQUIRED becomes SCHEDULED only when this run really is FULL. Completion promotes
            // SCHEDULED to PERFORMED after a good run, which the SERVER_OK decision depends on.
            if (Ws.FullSyncStatus == FullSyncState.REQUIRED && _enmSyncType == SyncType.FULL)
            {
                Ws.FullSyncStatus = FullSyncState.SCHEDULED;
            }
        }

        /// <summary>
        /// This handler is attached without a thread switch, so it runs on the job's thread. It
        /// marks the events this job handles BUSY (every pending event for a full sync) so that
        /// completion can remove or reset them as a group.
        /// </summary>
        private void _objSyncJob_started(object sender, EventArgs e)
        {
            if (_enmSyncType == SyncType.FULL)
            {
                try
                {
                    // A full sync claims every pending event at once, so that completion can
                    // delete or reset all of them together.
                    LocalSyncReplica.ReplicaEvents.UpdateStatusForAll(SyncStatus.BUSY);
                }
                catch
                {
                    // The failure is only written to the console. Events not marked BUSY are
                    // neither deleted nor reset at completion and stay pending for the next fetch.
                    Console.WriteLine("Full sync failed:  Needs further handling");
                }
            }
            else
            {
                // The null-coalescing covers a fetch that never created the list; nothing is
                // marked in that case.
                foreach (Event objEvent in _lstSyncPaths ?? new List<Event>())
                {
                    LocalSyncReplica.ReplicaEvents.UpdateStatus(objEvent.Path, SyncStatus.BUSY);
                }
            }
        }

        private void _objSyncJob_progress(object sender, ProgressEventArgs e)
        {
            TypeSafeAsyncThreadSwitcher<object, ProgressEventArgs> switcher = new TypeSafeAsyncThreadSwitcher<object, ProgressEventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objSyncJob_progress, sender, e);
                return;
            }

            // The first progress report moves the workspace from BUSY to UNISON_LIST_CHANGES.
            // Later reports leave the status as it is.
            if (Workspace.SyncStatus == SyncState.BUSY)
            {
                Workspace.SyncStatus = SyncState.UNISON_LIST_CHANGES;
            }

            Workspace.Progress = (byte)e.Progress;

            try
            {
                // TimeLeft is read as minutes and seconds. Example: "12:05" gives [12, 5] and
                // TimeSpan(0, 12, 5). "1:02:03" gives TimeSpan(0, 1, 2), because only the first
                // two parts are used. Fewer than two parts or non-numeric text throws, the catch
                // swallows it, and the previous TimeLeft stays.
                int[] arrTimeLeft = e.TimeLeft.Split(':').Select(int.Parse).ToArray();

                Workspace.TimeLeft = new TimeSpan(0, arrTimeLeft[0], arrTimeLeft[1]);
            }
            catch (Exception)
            {
            }
        }

        private void _objSyncJob_noAccess(object sender, EventArgs e)
        {
            TypeSafeAsyncThreadSwitcher<object, EventArgs> switcher = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objSyncJob_noAccess, sender, e);
                return;
            }

            // Losing access on the server disconnects the workspace with a state that records the
            // access change.
            WorkspaceTask.getInstance().Disconnect(Ws, SyncState.SERVER_WORKSPACE_ACCESS_CHANGED);
        }

        private void _objSyncJob_quotaExceeded(object sender, EventArgs e)
        {
            TypeSafeAsyncThreadSwitcher<object, EventArgs> switcher = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objSyncJob_quotaExceeded, sender, e);
                return;
            }

            // A server storage quota error disconnects the workspace instead of retrying.
            WorkspaceTask.getInstance().Disconnect(Ws, SyncState.SERVER_STORAGE_QUOTA_EXCEEDED);
        }

        private void _objSyncJob_error(object sender, ErrorEventArgs e)
        {
            // This handler is subscribed without a thread switch, so the notifications are raised
            // on the job's thread. Each known code maps to one notification type.
            switch (e.Code)
            {
                case (ErrorCode.DISK_QUOTA_EXCEEDED):
                    GUIManager.notify<DiskQuotaExceededNotification>();
                    break;
                case (ErrorCode.LOCAL_FILE_NAME_TOO_LONG):
                    GUIManager.notify<LocalFileNameTooLongNotification>();
                    break;
                case (ErrorCode.REMOTE_FILE_NAME_TOO_LONG):
                    GUIManager.notify<RemoteFileNameTooLongNotification>();
                    break;
                case (ErrorCode.ERROR_CREATING_DIRECTORY):
                    GUIManager.notify<ErrorCreatingDirectoryNotification>();
                    break;
                case (ErrorCode.DUPLICATE_FILE_NAMES):
                    GUIManager.notify<DuplicateFileNamesNotification>();
                    break;
                default:
                    // Codes without a notification are only reported as WRONG_DATA, with a
                    // NotImplementedException attached, and the user sees nothing.
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.WRONG_DATA, "There is no notifier for the ErrorCode " + e.Code.ToString() + " that SyncJob returned.", new NotImplementedException());
                    break;
            }
        }

        private void _objSyncJob_completed(object sender, CompletedEventArgs e)
        {
            // The whole completion runs on a pool task, so the job's event call returns at once.
            // The finally block calls onFinished on the sender even after the early return for an
            // unmounted workspace and after any exception.
            Task.Run(() =>
            {
                // Starts empty and is passed to handleConflicts as the earlier conflict events.
                // With an empty list, every conflict takes the branch that creates fresh event
                // infos.
                List<Event> oldConflicts = new List<Event>();

                try
                {
                    // An unmounted or missing workspace skips all bookkeeping. The finally block
                    // still finishes the job.
                    if (Ws == null || Ws.Status != Client.Vault.DriveState.MOUNTED) { return; }

                    Client.Vault.Dashboard.IDashboardVault objVault = VaultManager.GetVault(Workspace.Name);
                    IEnumerable<IClientSyncProblem> objAllSyncProblems = objVault.SyncProblems.GetAll();

                    //clean syncproblems that where deleted/renamed during the last sync, but not listed in the unison conflicts or failed paths
                    if ((objAllSyncProblems.Any()) && LocalSyncReplica != null)
                    {
                        List<IClientSyncProblem> lstSyncProblemsToDelete = new List<IClientSyncProblem>();
                        // A hash set keeps the membership test per problem constant-time.
                        HashSet<string> hashNewPaths = new HashSet<string>(LocalSyncReplica.GetNewEvents().Select(ev => ev.Path));

                        // The loop iterates over a snapshot taken with ToList before the problems
                        // are removed.
                        foreach (IClientSyncProblem objSyncProblem in objAllSyncProblems.ToList())
                        {
                            if (!hashNewPaths.Contains(objSyncProblem.Path.Relative))
                            {
                                lstSyncProblemsToDelete.Add(objSyncProblem);
                            }
                        }

                        objVault.SyncProblems.RemoveSyncProblems(lstSyncProblemsToDelete);
                    }

                    //first set some flags
                    if (e.ArchiveRemovalRequired)
                    {
                        // Runs when the job reports that the Unison archives must go, using the
                        // account and synchronizer captured during the fetch.
                        WorkspaceTask.getInstance().CleanupLocalAndRemoteUnisonArchives(Ws, _objAccount, _objSynchronizer);
                    }

                    // A new full sync is required when the job asks for one, or when a FULL run
                    // ended with anything other than SUCCESS or FAILED_PATHS. Example: a FULL run
                    // ending SOFT_ERROR sets REQUIRED.
                    if (e.NewFullSyncRequired||
                        (_enmSyncType == SyncType.FULL && !new[] { SyncResult.SUCCESS, SyncResult.FAILED_PATHS }.Contains(e.Result)))
                    {
                        if (_enmSyncType == SyncType.FULL)
                        {
                            log.Info($" --> Previous Full Sync failed: a new Full Sync will be scheduled for {Ws.Label}.");
                        }
                        else
                        {
                            log.Info($" --> Full sync was requested during previous sync: a new Full Sync will be scheduled for {Ws.Label}.");
                        }
                        Ws.FullSyncStatus = FullSyncState.REQUIRED;
                    }
                    else
                    {
                        //if all was fine, but the status was SCHEDULED, switch to PERFORMED
                        if (Ws.FullSyncStatus == FullSyncState.SCHEDULED) { Ws.FullSyncStatus = FullSyncState.PERFORMED; }
                    }

                    //now look for results that mean the sync was mostly successful
                    if (e.Result == SyncResult.SUCCESS || e.Result == SyncResult.SOFT_ERROR || e.Result == SyncResult.FAILED_PATHS)
                    {
                        // For mostly successful results the claimed events count as done and are
                        // deleted.
                        LocalSyncReplica.ReplicaChanges.DeleteEventsBySyncStatus(SyncStatus.BUSY);
                    }
                    else
                    {
                        // FATAL_ERROR, CANCELLED and any other result reset every event to NONE,
                        // so the next fetch selects them again.
                        LocalSyncReplica.ReplicaEvents.UpdateStatusForAll(SyncStatus.NONE);
                    }

                    // Events still pending after the bookkeeping above. Their count decides
                    // between SERVER_OK, NOT_IN_SYNC and a follow-up sync.
                    List<Event> newEvents = LocalSyncReplica.GetNewEvents();

                    //if verification sync, only keep events which were reported as changed
                    if (_verificationSync)
                    {
                        var verificationEventPaths = _verificationSyncEvents.Select(v => v.Path);
                        // Example: if verification listed only "x.txt" and "y.txt", any other
                        // pending event is ignored when the leftovers are counted.
                        newEvents.RemoveAll(v => !verificationEventPaths.Contains(v.Path));
                    }

                    // The status decisions run only while the workspace is connected. A
                    // disconnected workspace keeps its state apart from the sync-problem and
                    // cancel handling further down.
                    if (Ws.ConnectStatus == WorkspaceConnectState.CONNECTED)
                    {
                        //see if we have to set Synchronised or NotInSync
                        if (e.Result == SyncResult.SUCCESS && (newEvents.Count == 0) && Ws.FullSyncStatus == FullSyncState.PERFORMED)
                        {
                            Ws.SyncStatus = SyncState.SERVER_OK;
                            Ws.SyncErrorCount = 0;
                        }
                        else if (e.Result == SyncResult.FATAL_ERROR || e.Result == SyncResult.SOFT_ERROR)
                        {
                            // Consecutive FATAL_ERROR and SOFT_ERROR results accumulate here; any
                            // SUCCESS resets the count to zero.
                            Ws.SyncErrorCount++;

                            // The disconnect happens only once the count exceeds the maximum.
                            // Example: with a maximum of 3, the fourth consecutive error
                            // disconnects the workspace.
                            if (Ws.SyncErrorCount > Settings.MaxSyncErrorCount)
                            {
                                WorkspaceTask.getInstance().Disconnect(Ws, SyncState.SERVER_UNREACHABLE);
                                GUIManager.notify<ActionRequiredNotification>();
                                Singleton<ErrorReportManager>.Instance.Report(LogCode.ERROR_SYNCING, "Unison returned code 2 or 3, retrying " + Settings.MaxSyncErrorCount + " times didn't help. Workspace now has the ActionRequired status.", null);
                            }
                            else if (objVault.SyncProblems.GetAll().Count() == 0 && (e.Conflicts == null || e.Conflicts.Count == 0) && (e.FailedPaths == null || e.FailedPaths.Count == 0))
                            {   // if we got a 2 or 3 without mentioning any files in the debug.txt, dont know what we should do
                                log.Info("Sync for " + Ws.Label + " (" + Ws.Name + ") ended with status: " + e.Result.ToString() + " - but no SyncProblems or failed paths reported. Setting workspace status to NotInSync.");
                                Ws.SyncStatus = SyncState.NOT_IN_SYNC;
                            }
                        }
                        else
                        {
                            if (e.Result == SyncResult.SUCCESS)
                            {
                                Ws.SyncErrorCount = 0;
                                Ws.SyncStatus = SyncState.SERVER_OK;
                            }

                            // A one-way run is followed by another sync, so that the next fetch
                            // can go on to the next class of events: server-to-client first, then
                            // client-to-server, then both-way events.
                            if (_enmSyncDirection != SyncDirection.BOTH)
                            {
                                //we need to schedule a new sync, so that we can do the TwoWay Syncs afterwards
                                log.Info(String.Format(" --> The sync with direction {0} has completed for {1}: a new Sync will be scheduled, so that we get to the TwoWay Syncs.", _enmSyncDirection, Ws.Label));
                                Syncer.sync(Ws);
                            }
                            else
                            {
                                //if the number of changed events is not 0 (and the sync was neither cancelled nor had fatal errors), schedule a new one
                                if (e.Result != SyncResult.CANCELLED && newEvents.Count > 0 && objVault.SyncProblems.GetAll().Any() == false)
                                {
                                    Ws.SyncStatus=SyncState.NOT_IN_SYNC;
                                    log.Debug(string.Format("Some paths ({0}) are left, scheduling new sync.", newEvents.Count));
                                    Syncer.sync(Ws);
                                }
                            }
                        }
                    }

                    //be short and condense, but you still need detailed information
                    log.Info(String.Format(" --> Synchronization Completed for Workspace {0}", Ws.Label));
                    log.Info(String.Format(" --> Result: {0}", e.Result.ToString()));


                    //process conflicts, failedpaths and set synchronizer status from unison debug.txt info
                    if (e.Conflicts != null && e.Conflicts.Count > 0)
                    {
                        handleConflicts(e.Conflicts, oldConflicts);
                    }

                    //process conflicts, failedpaths and set synchronizer status from unison debug.txt info
                    if (e.FailedPaths != null && e.FailedPaths.Count > 0)
                    {
                        handleFailedPaths(e.FailedPaths);
                    }

                    //any syncproblems to display and not max sync errorcount raised?
                    //must be here, because conflicts and failedpaths are first processed above
                    if (objVault.SyncProblems.GetAll().Any() && Ws.SyncErrorCount <= Settings.MaxSyncErrorCount)
                    {
                        // ACTIONCANCELLED and ACTIONREQUIRED are kept as they are rather than
                        // overwritten.
                        if (Ws.SyncStatus!=SyncState.ACTIONCANCELLED && Ws.SyncStatus != SyncState.ACTIONREQUIRED)
                        {
                            Ws.SyncStatus = SyncState.USERACTIONREQUIRED;
                        }

                        // An open sync-problem form is brought forward instead of showing a
                        // notification.
                        if (!GUIManager.activateFormIfExists(new SyncProblemHandlerFormInfo()))
                        {
                            GUIManager.notify<UserActionRequiredNotification>();
                        }

                        log.Info("There were Failed Paths requiring User Interaction. Workspace now has the UserActionRequired status.");
                    }

                    //report sync status back to Dornevio
                    if (e.Result != SyncResult.CANCELLED && _objAccount != null && Ws != null && !string.IsNullOrWhiteSpace(_strSyncToken))
                    {
                        ApiTaskFactory.getInstance().CreateSyncReportApiTask(Ws, _strSyncToken, e.Result, _enmSyncType).sendAsync();
                    }

                    if (e.Result == SyncResult.CANCELLED)
                    {
                        // A cancelled run that never left the busy states ends as NOT_IN_SYNC, so
                        // the workspace does not keep showing a running sync.
                        if (Ws.SyncStatus == SyncState.BUSY || Ws.SyncStatus == SyncState.UNISON_LIST_CHANGES )
                        {
                            Ws.SyncStatus = SyncState.NOT_IN_SYNC;
                        }
                    }

                    // All the status and counter changes above are persisted in one update at the
                    // end.
                    WorkspaceFactory.getInstance().Update(Ws);
                }
                catch (Exception objEx)
                {
                    // Any failure is reported and the remaining steps are skipped; the finally
                    // block still finishes the job.
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.FETCHER_FAILED, "Failed onComplete() method of the SyncJob", objEx);
                }
                finally
                {
                    ((SyncJob)sender).onFinished();
                }
            });
        }

        /// <summary>
        /// Creates one FAILED_PATH event per failed path through the replica. It then adds a sync
        /// problem for each created event whose path is a key of the dictionary, using that entry's
        /// node type, error and origin.
        /// </summary>
        private void handleFailedPaths(Dictionary<string, FailedPathInfo> pFailedPaths)
        {
            IClientSyncProblems objSyncProblems = VaultManager.GetVault(Workspace.Name).SyncProblems;
            List<Event> cEvent = new List<Event>();
            List<IClientEventInfo> cEventInfo = new List<IClientEventInfo>();

            //conflicting Synchronizer paths
            foreach (KeyValuePair<string, FailedPathInfo> objPath in pFailedPaths)
            {
                ClientEventInfo newEventInfo = new ClientEventInfo(objPath.Value.Path, EventType.FAILED_PATH, objPath.Value.NodeType)
                {
                    SyncDirection = SyncDirection.BOTH,
                    HighPriority = false
                };

                cEventInfo.Add(newEventInfo);
            }

            // The created events come back from the replica. Only these, not the input entries,
            // drive which sync problems are added.
            cEvent.AddRange(LocalSyncReplica.ReplicaChanges.CreateEvents(cEventInfo, false));

            foreach (Event objEvent in cEvent.Where(e => pFailedPaths.ContainsKey(e.Path)))
            {
                FailedPathInfo objFpi = pFailedPaths[objEvent.Path];
                objSyncProblems.AddSyncProblem(objFpi.Path, objFpi.NodeType, objFpi.SyncError, objFpi.PathOrigin);
            }
        }

        /// <summary>
        /// Filters conflicts through the ignore rules, then for each conflict resets any earlier
        /// conflict events on its path, creates the event infos, and records one conflict sync
        /// problem per event the replica creates. Returns without doing anything when no replica is
        /// registered for the workspace name.
        /// </summary>
        private void handleConflicts(List<ConflictInfo> pConflicts, List<Event> oldConflicts)
        {
            Client.Vault.Dashboard.IDashboardVault objVault = VaultManager.GetVault(Workspace.Name);
            IClientLocalReplica objLocalReplica = ReplicaManager.Get(Ws.Name);

            if (objLocalReplica == null)
            {
                return;
            }

            //only show conflicts that are not ignored
            List<Event>     cEvent = new List<Event>();
            List<string>    lstConflictPaths = new List<string>();

            foreach (ConflictInfo c in pConflicts)
            {
                lstConflictPaths.Add(c.FileName);
            }

            // Conflict paths that the ignore filter does not allow are dropped, and the conflict
            // list is cut down to the paths that remain.
            lstConflictPaths = objLocalReplica.IgnoreFilter.Filter(lstConflictPaths, Ignores.FilterMode.ALLOW).ToList();
            pConflicts = pConflicts.Where(c => lstConflictPaths.Contains(c.FileName)).ToList();

            StringBuilder objDebugMessage = new StringBuilder();

            List<IClientEventInfo> conflictBothNewEvents = new List<IClientEventInfo>();

            foreach (ConflictInfo objCi in pConflicts)
            {
                cEvent.Clear();
                conflictBothNewEvents.Clear();
                EventType localEventtype = ConflictSyncProblem.ParseEvent(objCi.LocalEventType);
                EventType remoteEventtype = ConflictSyncProblem.ParseEvent(objCi.RemoteEventType);

                // The match on PathKey uses the lower-cased file name, so earlier events are found
                // regardless of letter case.
                List<Event> oldConflictsPathEventes = oldConflicts.Where(e => e.PathKey == objCi.FileName.ToLower()).ToList();
                oldConflictsPathEventes.ForEach(e => e.SetSyncStatus(SyncStatus.NONE));

                if (oldConflictsPathEventes.Count == 0)
                {
                    CreateConflictEvents(ref conflictBothNewEvents, objCi, localEventtype, remoteEventtype);
                }
                else
                {
                    CreateConflictEvents(ref conflictBothNewEvents, objCi, localEventtype, remoteEventtype, oldConflictsPathEventes);
                }

                // The lists are emptied at the start of each pass, so only this conflict's events
                // are created and get sync problems with this conflict's sizes and timestamps.
                cEvent.AddRange(LocalSyncReplica.ReplicaChanges.CreateEvents(oldConflictsPathEventes, true));
                cEvent.AddRange(LocalSyncReplica.ReplicaChanges.CreateEvents(conflictBothNewEvents, false));

                if (cEvent.Count > 0)
                {
                    //only handle the events (SyncProblems) which are new from this conflictCheck.
                    foreach (Event objEvent in cEvent)
                    {
                        // Every event of one conflict gets the same local and remote sizes and
                        // timestamps; only the path and node type come from the event.
                        IO.Path.IPath objPath = objVault.LocalReplica.PathFactory.CreateFromRelativePath(objEvent.Path);

                        DateTime objLocalModified = ConvertUnisonDStampToDateTime(objCi.LocalDstamp);
                        DateTime objRemoteModified = ConvertUnisonDStampToDateTime(objCi.RemoteDstamp);

                        objVault.SyncProblems.AddConflictSyncProblem(
                                                                    objPath, objEvent.GetNodeType(),
                                                                    localEventtype, remoteEventtype,
                                                                    objCi.LocalSize, objCi.RemoteSize,
                                                                    objLocalModified, objRemoteModified
                                                                    );
                    }
                }

            }

            //output the debug messages
            if (lstConflictPaths.Count > 0)
            {
                // The count logged is the number of conflicts left after the ignore filter.
                log.Info(String.Format("User got {0} conflicts: {1}{2}", lstConflictPaths.Count, Environment.NewLine, objDebugMessage.ToString()));
            }
        }

        private DateTime ConvertUnisonDStampToDateTime(string pUnisonDateString)
        {
            // Unison date string contains a Datetime followed by "at" followed by the Ticks since 1.1.1970:
            // Example "06.04.2017 23:18:37 (GMT+02:00) at 63614543917"
            DateTime minDateTime=DateTime.MinValue;

            if (pUnisonDateString != null)
            {
                // Every occurrence of "at" is removed, not only the separator, before the rest is
                // parsed with DateTime.TryParse.
                pUnisonDateString = pUnisonDateString.Replace("at", String.Empty);

                DateTime.TryParse(pUnisonDateString, out minDateTime);
            }
            // A null string or a failed parse returns DateTime.MinValue, since TryParse sets its
            // out value to the default on failure.
            return minDateTime;
        }

        /// <summary>
        /// Used when earlier conflict events exist for the path. It only adds infos for the side
        /// that has no earlier event.
        /// </summary>
        private void CreateConflictEvents(ref List<IClientEventInfo> newEvents, ConflictInfo objCi, EventType localEventtype, EventType remoteEventtype, List<Event> oldConflictsPathEventes)
        {
            Event localEvent = oldConflictsPathEventes.FirstOrDefault(e => e.GetSyncType() == SyncPathType.CONFLICT_LOCAL);
            Event remoteEvent = oldConflictsPathEventes.FirstOrDefault(e => e.GetSyncType() == SyncPathType.CONFLICT_REMOTE);
            IO.Path.IPath path = LocalSyncReplica.PathFactory.CreateFromRelativePath(objCi.FileName);
            NodeType conflictNodeType = NodeType.File;

            // The node type is chosen as follows. With both old events, Directory wins if either
            // side is a directory, otherwise File. With one old event, its node type is used. With
            // none, File is used. Example: local File and remote Directory give Directory.
            if (localEvent != null && remoteEvent != null)
            {
                if (localEvent.GetNodeType() == NodeType.Directory)
                {
                    conflictNodeType = NodeType.Directory;
                }
                else if (remoteEvent.GetNodeType() == NodeType.Directory)
                {
                    conflictNodeType = NodeType.Directory;
                }
            }
            else
            {
                if (localEvent != null)
                {
                    conflictNodeType = localEvent.GetNodeType();
                }
                else if (remoteEvent != null)
                {
                    conflictNodeType = remoteEvent.GetNodeType();
                }
            }

            if (localEvent == null)
            {
                ClientEventInfo newLocalEvent = new ClientEventInfo(path, localEventtype, conflictNodeType)
                {
                    SyncDirection = SyncDirection.BOTH,
                    SyncType = SyncPathType.CONFLICT_LOCAL,
                    HighPriority = false
                };

                newEvents.Add(newLocalEvent);
            }

            if (remoteEvent == null)
            {
                ClientEventInfo newRemoteEvent = new ClientEventInfo(path, remoteEventtype, conflictNodeType)
                {
                    SyncDirection = SyncDirection.BOTH,
                    SyncType = SyncPathType.CONFLICT_REMOTE,
                    HighPriority = false
                };

                newEvents.Add(newRemoteEvent);
            }
        }

        /// <summary>
        /// Used when the path has no earlier conflict events.
        /// </summary>
        private void CreateConflictEvents(ref List<IClientEventInfo> newEvents, ConflictInfo objCi, EventType localEventtype, EventType remoteEventtype)
        {
            IO.Path.IPath path = LocalSyncReplica.PathFactory.CreateFromRelativePath(objCi.FileName);

            // here both new
            if (objCi.LocalEventType != FileEvent.CHANGED && objCi.RemoteEventType != FileEvent.CHANGED)
            {
                ClientEventInfo eventInfoLocal = new ClientEventInfo(path, localEventtype, NodeType.File)
                {
                    SyncDirection = SyncDirection.BOTH,
                    SyncType = SyncPathType.CONFLICT_LOCAL ,
                    HighPriority = false
                };

                ClientEventInfo eventInfoRemote = new ClientEventInfo(path, remoteEventtype, NodeType.File)
                {
                    SyncDirection = SyncDirection.BOTH,
                    SyncType = SyncPathType.CONFLICT_REMOTE,
                    HighPriority = false
                };

                newEvents.Add(eventInfoLocal);
                newEvents.Add(eventInfoRemote);
            }
            else
            {
                // Otherwise a single high-priority, recursive directory event with the remote
                // event type is added, with no conflict sync type.
                ClientEventInfo newEventInfo = new ClientEventInfo(path, remoteEventtype, NodeType.Directory)
                {
                    SyncDirection = SyncDirection.BOTH,
                    RecursiveMode = RecursiveMode.RECURSIVE,
                    HighPriority = true
                };

                newEvents.Add(newEventInfo);
            }
        }

        #endregion

        #region methods
        /// <summary>
        /// Runs on the main thread, using the same self-requeue pattern as the handlers. It marks
        /// the workspace BUSY, then sends the sync request; the response goes to
        /// SyncRequestTask_OnApiMsgHandled.
        /// </summary>
        public void fetchAsync()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(fetchAsync);
                return;
            }

            Ws.SyncStatus = SyncState.BUSY;

            _strLogDir = Settings.UnisonLogDir;

            _objAccount = AccountFactory.getLoggedOnWithWriteAccessForWorkspace(Ws);
            if (_objAccount == null)
            {
                _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(Ws);
            }

            if (_objAccount == null)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.NO_ACCOUNT_LOGGED_ON, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + Ws.Label + ". This should never happen!! If it does, there is something wrong with the database!!", null);
                // With no account the request is never sent, so fetchCompleted is raised here to
                // close the fetch.
                fetchCompleted?.Invoke();
                return;
            }

            IApiTask<SyncRequestApiResponse> objTask = ApiTaskFactory.getInstance().CreateSyncRequestApiTask(_objAccount, Ws);
            objTask.OnApiMsgHandled += SyncRequestTask_OnApiMsgHandled;
            objTask.sendAsync();
        }

        /// <summary>
        /// Only has an effect when called before fetchLocalData runs, because it sets the flag that
        /// selects the verification path there. pEvents must not be null, since its Count is
        /// logged.
        /// </summary>
        public void SetVerificationSyncInfo(SyncType pSyncType, List<Event> pEvents)
        {
            _verificationSync = true;
            _verificationSyncType = pSyncType;
            _verificationSyncEvents = pEvents;
            log?.Info($"Received [{pEvents.Count}] events from NewSyncEngine to verify.");
        }

        /// <summary>
        /// Without a connected workspace, sync is marked not allowed and nothing else is fetched.
        /// </summary>
        private void fetchLocalData()
        {
            if (Ws == null || Ws.ConnectStatus != WorkspaceConnectState.CONNECTED)
            {
                _blnSyncAllowed = false;
                return;
            }

            //check if full sync required by settings
            if (Settings.AllwaysFullSync)
            {
                log.Info("Always fullsync is set to true");
                Ws.FullSyncStatus = FullSyncState.REQUIRED;
            }

            #region sync info

            //check if the access for the local drive is there
            LocalReplica objLocalReplica = null;
            try
            {
                objLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(Ws);
            }
            catch (Exception objEx)
            {
                // A lookup failure leaves objLocalReplica null, so the mount check below is
                // skipped.
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WRONG_DATA, $"Error getting LocalReplica. Returning that Sync is not allowed.", objEx);
            }

            try
            {
                // For an unmounted replica: wait one second, and if it is still unmounted, close
                // and reopen the workspace and wait again. If it is still unmounted after that,
                // close the workspace, mark sync not allowed and stop. This blocks the calling
                // thread for at least a second.
                if (objLocalReplica != null && !objLocalReplica.Mounted)
                {
                    // try to remount if it was unmount forced by a user action
                    System.Threading.Thread.Sleep(1000);
                    // try again
                    if (!objLocalReplica.Mounted)
                    {
                        log.Error("LocalReplica not mounted (Workspace unmounted by user?), try to remount it before sync");
                        WorkspaceTask.getInstance().Close(Ws);
                        WorkspaceTask.getInstance().Open(Ws, false);
                        System.Threading.Thread.Sleep(1000);
                    }
                    // failed
                    if (!objLocalReplica.Mounted)
                    {
                        _blnSyncAllowed = false;

                        WorkspaceTask.getInstance().Close(Ws);

                        log.Error("Failed to remount the drive.");
                        DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SYNC_UNKNOWN_REASONS, $"Workspace was unmounted with forced by user, remount failed", null);
                        return;
                    }
                }
            }
            catch (InvalidDriveException objEx)
            {
                log.Error($"Invalid drive detected {objEx.Message}");

                IWorkspaceTask objWsTask = WorkspaceTask.getInstance();

                objWsTask.CleanupLocalAndRemoteUnisonArchives(Workspace, _objAccount, SynchronizerFactory.getInstance().GetObject(Workspace.SynchronizerID));
                objWsTask.Disconnect(Workspace, SyncState.SERVER_UNREACHABLE);

                Singleton<ErrorReportManager>.Instance.Report(LogCode.INVALID_DEVICE_DETECTED, $"Detected corruption on device {Workspace.Name}[{Workspace.Label}]. Drive type is \"{objLocalReplica.Type.ToString()}\".", objEx);

                return;
            }

            // Each stage has its own try block, so a failure is reported and the later stages
            // still run with whatever was set before.
            try
            {
                _objSynchronizer = SynchronizerFactory.getInstance().GetObject(Ws.SynchronizerID);
                _objLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(Ws);

                Client.Vault.Dashboard.IDashboardVault objVault = VaultManager.GetVault(Ws.Name);
                // User ignores count only when active; system ignores are always added. Both are
                // added as Unison patterns.
                IEnumerable<Ignores.IUserIgnore> objUserIgnores = objVault.Ignores.GetUserIgnores();
                _lstIgnorePaths = new List<string>();

                foreach (Ignores.IUserIgnore objI in objUserIgnores)
                {
                    if (objI.Active == true)
                    {
                        _lstIgnorePaths.Add(objI.GetUnisonPattern());
                    }
                }

                foreach (Ignores.ISystemIgnore objI in objVault.Ignores.GetSystemIgnores())
                {
                    _lstIgnorePaths.Add(objI.UnisonPattern);
                }

                // at this stage every ws should be initialized properly, so check will be peformed when executing
                _blnSyncRequired = true;

                // Fresh empty lists, so the path selection below starts from nothing.
                _lstSyncPaths = new List<Event>();
                _lstSyncPathFileNames = new List<string>();
            }
            catch (Exception objEx)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WRONG_DATA, $"Error fetching SyncInfo data (Synchronizer, LocalReplica, Ignores). Returning that Sync is not allowed.", objEx);
            }

            try
            {
                // A verification run selects from the events it was given; a normal run queries
                // the replica.
                if (_verificationSync)
                {
                    fetchVerificationLocalData();
                }
                else
                {   //default behavior

                    fetchNewLocalData();
                }
            }
            catch (Exception objEx)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WRONG_DATA, $"Error fetching SyncPaths. Returning that Sync is not allowed.", objEx);
            }

            try
            {
                // others
                _objSTunnelProxy = ProxyManager.getProxy("https://" + STunnelHostname, false, Settings.ProxyAutodetection);
                _strHomeDir = Settings.HomeDir;
                _strArchiveDir = _objSynchronizer.WorkspaceArchiveDir;
                _strLocalHostName = Settings.LocationID.ToString();
                // Backslashes become forward slashes. Example: "C:\Data\Ws" becomes "C:/Data/Ws".
                _strLocalFolder = _objLocalReplica.CurrentPath.Replace(@"\", @"/");
                _strLocalRootAlias = _objSynchronizer.LocalRootAlias.Replace(@"\", @"/");
                _strRemoteAccount = _objAccount.ServerUserName;

                // Runs after path selection, so it overrides the chosen direction: a
                // client-to-server selection under WRITE access is synced as SERVER_TO_CLIENT. The
                // sync type is not changed.
                if (_enmWorkspaceAccessType == WorkspaceAccessType.WRITE)
                {
                    _enmSyncDirection = SyncDirection.SERVER_TO_CLIENT;
                }
                _gidLocationID = Settings.LocationID;
                _vsnSoftwareVersion = Settings.ClientVersion;
                _strName = Ws.Name;
                _strSTunnelCert = _objAccount.ClientCertificate;
                // LOCAL and LDAP accounts derive the tunnel certificate password from ShortMD5 of
                // the account password. Other methods use createSecureHash, whose flag is true
                // only for standard SAML.
                if (_objAccount.AuthMethod == Accounts.AuthMethod.LOCAL || _objAccount.AuthMethod == Accounts.AuthMethod.LDAP)
                {   // this is a bit complicated, but it should work to all cases
                    _strSTunnelCertPwd = Crypter.ShortMD5(_objAccount.Password);
                }
                else
                {
                    _strSTunnelCertPwd = Account.createSecureHash(_objAccount, _objAccount.AuthMethod == Accounts.AuthMethod.SAML && _objAccount.SamlType == Accounts.SamlType.STANDARD);
                }
            }
            catch (Exception objEx)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WRONG_DATA, $"Error fetching SyncInfo data (Proxy, RootAlias, STunnel Auth). Returning that Sync is not allowed.", objEx);
            }

            #endregion sync info
        }

        /// <summary>
        /// Selects events from the verification set. The path names are built only when events were
        /// selected, and a sync is required when events were selected or the type is FULL.
        /// </summary>
        private void fetchVerificationLocalData()
        {
            //Fetch data according to default behavior
            FetchVerificationSyncEventsBySyncDirectionPriority();

            // After the FULL branch of the selection the list was cleared, so the count is 0 but
            // the FULL check below still requires a sync.
            int intEventCount = _lstSyncPaths.Count;
            if (intEventCount > 0)
            {
                _lstSyncPathFileNames = PathOptimizer.optimizePaths(_lstSyncPaths);
            }

            //check if all paths are excluded
            if (intEventCount > 0 || _enmSyncType == SyncType.FULL)
            {
                _blnSyncRequired = true;
            }
            else
            {
                _blnSyncRequired = false;
            }
        }

        /// <summary>
        /// Priority order: server-to-client events, then client-to-server events, then
        /// high-priority events. After that, a full sync if one was requested or there are more
        /// than 1000 events, and otherwise all events as both-way. Event directions are stored as
        /// strings and compared to the enum names.
        /// </summary>
        private void FetchVerificationSyncEventsBySyncDirectionPriority()
        {
            IEnumerable<Event> objEvents = _verificationSyncEvents.Where(e => e.SyncDirection == SyncDirection.SERVER_TO_CLIENT.ToString());
            if (objEvents.Count() > 0)
            {
                _lstSyncPaths = objEvents.ToList();
                _enmSyncType = SyncType.NEWER;
                _enmSyncDirection = SyncDirection.SERVER_TO_CLIENT;
                return;
            }

            objEvents = _verificationSyncEvents.Where(e => e.SyncDirection == SyncDirection.CLIENT_TO_SERVER.ToString());
            if (objEvents.Count() > 0)
            {
                _lstSyncPaths = objEvents.ToList();
                _enmSyncType = SyncType.NEWER;
                _enmSyncDirection = SyncDirection.CLIENT_TO_SERVER;
                return;
            }

            objEvents = _verificationSyncEvents.Where(e => e.IsHighPriority);
            if (objEvents.Count() > 0)
            {
                _lstSyncPaths = objEvents.ToList();
                _enmSyncType = SyncType.NEWER;
                _enmSyncDirection = SyncDirection.BOTH;
                return;
            }

            // empty set of paths or too many paths, do a fullsync
            if (_verificationSyncType == SyncType.FULL || _verificationSyncEvents.Count > 1000)
            {
                _enmSyncType = SyncType.FULL;
                _lstSyncPaths.Clear();
                _lstSyncPathFileNames.Clear();
                return;
            }

            // just use bothways events
            _lstSyncPaths = _verificationSyncEvents;
            _enmSyncType = SyncType.NEWER;
            _enmSyncDirection = SyncDirection.BOTH;
        }

        /// <summary>
        /// Queries the replica for NONE-status events, trying server-to-client, client-to-server
        /// and high-priority both-way events in turn. It then decides between a full sync, pending
        /// both-way events and no sync at all.
        /// </summary>
        private void fetchNewLocalData()
        {
            ClientEventInfo objSyncInfo;

            try
            {
                //now find all events for s2c-sync
                objSyncInfo = new ClientEventInfo("", EventType.ANY, NodeType.File)
                {
                    SyncStatus = SyncStatus.NONE,
                    SyncDirection = SyncDirection.SERVER_TO_CLIENT
                };
                _lstSyncPaths = LocalSyncReplica.ReplicaEvents.GetEventByStatusAndDirection(objSyncInfo);
            }
            catch (Exception objEx)
            {
                // On failure _lstSyncPaths keeps what it held before, normally the empty list set
                // in fetchLocalData.
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WRONG_DATA, $"Error fetching ServertoClient SyncPaths. Returning that Sync is not allowed.", objEx);
            }

            //if none was found, we need to check, if we are in the first sync, so we can do a fullsync
            if (_lstSyncPaths.Any(p => p.Path == ""))
            {   //by setting this to 0, we will always do a full sync
                _enmSyncType = SyncType.FULL;
                _enmSyncDirection = SyncDirection.BOTH;
                _lstSyncPathFileNames.Clear();
                _blnSyncRequired = true;
            }
            else if (_lstSyncPaths.Count > 0)
            {
                _enmSyncType = SyncType.NEWER;
                _enmSyncDirection = SyncDirection.SERVER_TO_CLIENT;
                _lstSyncPathFileNames = PathOptimizer.optimizePaths(_lstSyncPaths);
            }
            else
            {
                //try to find client events
                objSyncInfo = new ClientEventInfo("", EventType.ANY, NodeType.File)
                {
                    SyncStatus = SyncStatus.NONE,
                    SyncDirection = SyncDirection.CLIENT_TO_SERVER
                };
                _lstSyncPaths = LocalSyncReplica.ReplicaEvents.GetEventByStatusAndDirection(objSyncInfo);
                if (_lstSyncPaths.Count > 0)
                {
                    _enmSyncType = SyncType.NEWER;
                    _enmSyncDirection = SyncDirection.CLIENT_TO_SERVER;
                    _lstSyncPathFileNames = PathOptimizer.optimizePaths(_lstSyncPaths);
                }
                else
                {
                    // Set before the high-priority query, so every later outcome of this branch
                    // syncs in both directions.
                    _enmSyncDirection = SyncDirection.BOTH;
                    //find all events which have haighpriority set
                    objSyncInfo = new ClientEventInfo("", EventType.ANY, NodeType.File)
                    {
                        SyncStatus = SyncStatus.NONE,
                        SyncDirection = SyncDirection.BOTH,
                        HighPriority = true
                    };
                    _lstSyncPaths = LocalSyncReplica.ReplicaEvents.GetEventByStatusAndDirectionWithPrio(objSyncInfo);

                    if (_lstSyncPaths.Count > 0)
                    {
                        _enmSyncType = SyncType.NEWER;
                        _lstSyncPathFileNames = PathOptimizer.optimizePaths(_lstSyncPaths);
                    }
                    else
                    {
                        //did user request a full sync?
                        int intEventCount = LocalSyncReplica.ReplicaEvents.Count(e => e.SyncStatus == SyncStatus.NONE.ToString()
                        && e.SyncDirection == SyncDirection.BOTH.ToString());

                        // Example: FullSyncStatus REQUIRED or SCHEDULED, or 1001 pending both-way
                        // events, gives a FULL sync without querying the paths.
                        if (Ws.FullSyncStatus == FullSyncState.REQUIRED
                            || Ws.FullSyncStatus == FullSyncState.SCHEDULED
                            || intEventCount > 1000
                            || intEventCount == -1
                            )
                        {
                            _enmSyncType = SyncType.FULL;
                        }
                        else
                        {
                            //default behavior

                            _enmSyncType = SyncType.NEWER;
                            objSyncInfo = new ClientEventInfo("", EventType.ANY, NodeType.File)
                            {
                                SyncStatus = SyncStatus.NONE,
                                SyncDirection = SyncDirection.BOTH
                            };
                            _lstSyncPaths = LocalSyncReplica.ReplicaEvents.GetEventByStatusAndDirection(objSyncInfo);

                            //if no paths found, do fullsync
                            if (_lstSyncPaths.Any(p => p.Path == ""))
                            {   //by setting this to 0, we will always do a full sync
                                _enmSyncType = SyncType.FULL;
                                _enmSyncDirection = SyncDirection.BOTH;
                            }
                            else if (_lstSyncPaths.Count > 0)
                            {
                                _lstSyncPathFileNames = PathOptimizer.optimizePaths(_lstSyncPaths);
                            }
                            else
                            {
                                // Nothing is pending, so the run is marked as not required.
                                _blnSyncRequired = false;
                            }
                        }
                    }
                }
            }
        }

    }
}
#endregion
