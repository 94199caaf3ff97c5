/*
 * Runs one sync handler through its lifecycle. Run marks the handler started, registers it with
 * the session's ETA and progress timing and raises OnStart. It then awaits the subclass's Handle,
 * calls Completed, raises OnComplete with the result and drops the path's nodes from the node
 * cache. If Handle throws, HandleException unwraps aggregates, turns access and IO errors into
 * SyncRevert sync exceptions and hands sync exceptions to HandleSyncException. Together these
 * choose a SyncHandleResult and raise either OnFailedPath as a sync problem or OnSpecialException.
 * Subclasses share the node cache, the logger, Progress and the started, busy and completed flags.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Timers;
using Logging;
using Messaging;
using Messaging.Enum;
using DaldeNor;
using Problems.Sync;
using Sync.Node;
using Sync.Replica;
using SyncLib.Client.Replica;
using SyncLib.DB;
using System.Runtime.CompilerServices;
using IO;
using IO.Path;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Base class for every handler. Run wraps the subclass's Handle with progress timing, start
    /// and complete events, error mapping and node cache cleanup.
    /// </summary>
    public abstract class SyncHandler : ISyncHandler, IIdentifiable
    {
        /// <summary>
        /// SyncHandler never reads these constants; subclasses can use them.
        /// </summary>
        protected const uint ELAPSED_TUNOVER_COUNT = 10;
        protected const int TIMER_INTERVAL = 2000;

        /// <summary>
        /// Completed sets Progress to this value, so a finished handler reports 100 whether it
        /// succeeded or failed.
        /// </summary>
        public const int COMPLETED_PROGRESS_VALUE = 100;

        /// <summary>
        /// Subclasses read nodes from this cache before asking the replicas, and Run removes the
        /// entries for this handler's path when it ends.
        /// </summary>
        protected ISyncNodeCache nodeCache;

        /// <summary>
        /// Each handler implements the actual work here. Its result is forwarded to OnComplete, and
        /// any exception it throws is turned into a result by HandleException.
        /// </summary>
        protected abstract Task<SyncHandleResult> Handle();

        /// <summary>
        /// A new Guid for each handler instance, separate from SyncId, which comes from the sync
        /// job passed to the constructor.
        /// </summary>
        public Guid UniqueId { get; private set; } = Guid.NewGuid();
        public ICompareEvent CompareEvent { get; private set; }
        public IClientLocalReplica LocalReplica { get; private set; }
        public IClientRemoteReplica RemoteReplica { get; private set; }
        protected ILog syncLog { get; set; }
        public double Progress { get; protected set; }
        public Guid SyncId { get; private set; }
        public bool IsCompleted { get; protected set; }
        public bool IsBusy { get; protected set; }
        public bool HasStarted { get; protected set; }

        public event EventHandler<SyncHandleEventArgs> OnStart;
        public event EventHandler<SyncHandleEventArgs> OnComplete;
        public event EventHandler<SyncHandleEventArgs> OnConflict;
        public event EventHandler<SyncHandleErrorEventArgs> OnFailedPath;
        public event EventHandler<SyncHandleSpecialExceptionEventArgs> OnSpecialException;

        /// <summary>
        /// These helpers let subclasses raise the events, which C# only allows inside the declaring
        /// class. Each does nothing when there are no subscribers.
        /// </summary>
        protected void InvokeOnStart(object o, SyncHandleEventArgs e) => OnStart?.Invoke(o, e);
        protected void InvokeOnComplete(object o, SyncHandleEventArgs e) => OnComplete?.Invoke(o, e);
        protected void InvokeOnConflict(object o, SyncHandleEventArgs e) => OnConflict?.Invoke(o, e);
        protected void InvokeOnFailedPath(object o, SyncHandleErrorEventArgs e) => OnFailedPath?.Invoke(o, e);
        protected void InvokeOnSpecialException(object o, SyncHandleSpecialExceptionEventArgs e) => OnSpecialException?.Invoke(o, e);

        public TimeSpan ETA { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// The constructor only stores references. UniqueSyncjobId is dereferenced at once, so
        /// passing null throws here.
        /// </summary>
        public SyncHandler(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, IClientLocalReplica pLocal, IClientRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
        {
            SyncId = UniqueSyncjobId.UniqueId;
            this.CompareEvent = pEvent;
            this.LocalReplica = pLocal;
            this.RemoteReplica = pRemote;
            this.nodeCache = nodeCache;
            this.syncLog = logger;
        }

        public virtual async Task Run()
        {
            HasStarted = true;
            IsBusy = true;
            // Times the whole run for the log lines, separately from the session's own handler
            // timing.
            var watch = Stopwatch.StartNew();
            // Unknown is overwritten on every path before OnComplete is raised: by
            // HandlerRunStartFailed, by Handle's result or by HandleException's result.
            SyncHandleResult returnCode = SyncHandleResult.Unknown;
            // Records whether StartTimingHandler succeeded. Only then does a setup failure still
            // call Completed, which stops that timing. A failure in the session lookup itself
            // raises no OnComplete.
            bool timingStarted = false;
            try
            {
                EtaAndProgressManager.Instance.GetSessionByGuid(SyncId).StartTimingHandler(this);
                timingStarted = true;
                // OnStart is raised after timing has started, so an exception from a subscriber
                // takes the setup-failure branch with timingStarted true, and Completed and
                // OnComplete still run.
                OnStart?.Invoke(this, SyncHandleEventArgs.GetEventArgs(CompareEvent));
            }
            catch (Exception ex)
            {
                returnCode = SyncHandleResult.HandlerRunStartFailed;
                IsBusy = false;
                IsCompleted = true;
                watch.Stop();
                syncLog.Debug("Exception occured when startting the run of hander " + this.ToString(), ex);
                syncLog.Info("[HANDLER TIME] " + this.ToString() + ": setup failed in " + watch.Elapsed.ToString() + " ", ex);
                if (timingStarted)
                {
                    Completed();
                    OnComplete?.Invoke(this, SyncHandleEventArgs.GetEventArgs(CompareEvent, returnCode));
                    RemoveNodesForPathFromSyncCache();
                }
                // After a setup failure, Handle never runs and the final timing log line is
                // skipped.
                return;
            }

            try
            {
                // The result of Handle, or of the exception mapping, is the result passed to
                // OnComplete.
                returnCode = await Handle();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Run finishes normally, and the outcome reaches
                // callers only through the result and the events.
                returnCode = HandleException(ex);
            }
            finally
            {
                // The nested finally makes sure IsBusy and IsCompleted are reset even when a
                // completion callback or the cache removal throws.
                try
                {
                    Completed();
                    OnComplete?.Invoke(this, SyncHandleEventArgs.GetEventArgs(CompareEvent, returnCode));

                    // Cached nodes are dropped once the handler ends, whether it succeeded or
                    // failed.
                    RemoveNodesForPathFromSyncCache();
                }
                finally
                {
                    IsBusy = false;
                    IsCompleted = true;
                }
            }

            // If a completion step throws, the exception leaves Run after the flags are reset, so
            // this line and the log are skipped.
            watch.Stop();
            syncLog.Debug("[HANDLER TIME] " + this.ToString() + ": Completed in " + watch.Elapsed.ToString() + " ");
        }

        /// <summary>
        /// This is virtual so data handlers can adjust their byte counters first and then call it.
        /// It stops the session timing that Run started, so it needs StartTimingHandler to have
        /// succeeded; Run checks that with timingStarted.
        /// </summary>
        protected virtual void Completed()
        {
            Progress = COMPLETED_PROGRESS_VALUE;
            EtaAndProgressManager.Instance.GetSessionByGuid(SyncId).StopTimingHandler(this);
            EtaAndProgressManager.Instance.GetSessionByGuid(SyncId).HanlerCompleted(this);
        }

        /// <summary>
        /// Builds the path from the event's relative path the same way handlers do for their cache
        /// lookups, so the removal targets the same keys.
        /// </summary>
        private void RemoveNodesForPathFromSyncCache()
        {
            IPath path = LocalReplica.PathFactory.CreateFromRelativePath(CompareEvent.Event.Path);
            // Directory nodes and file nodes are removed by different calls.
            if (CompareEvent.Event.GetNodeType() == NodeType.Directory)
            {
                nodeCache.RemoveDirectoryNodesForPath(path);
            }
            else
            {
                nodeCache.RemoveFileNodesForPath(path);
            }
        }

        /// <summary>
        /// Reports the failure as a sync problem by raising OnFailedPath with the event and the
        /// error code.
        /// </summary>
        private void CreateSyncProblem(SyncError error, string message)
        {
            InvokeOnFailedPath(this, new SyncHandleErrorEventArgs(CompareEvent.Event, error));
        }

        private void TriggerSpecialAction(SyncError error, string message)
        {
            InvokeOnFailedPath(this, new SyncHandleErrorEventArgs(CompareEvent.Event, error));
        }

        /// <summary>
        /// The result defaults to FailedPath and the error to Sync_Fail. An unlisted type, for
        /// example InvalidOperationException, therefore yields FailedPath and a Sync_Fail problem.
        /// </summary>
        private SyncHandleResult HandleException(Exception pException)
        {
            SyncHandleResult result = SyncHandleResult.FailedPath;
            SyncError error = SyncError.Sync_Fail;

            if (pException is AggregateException)
            {
                // Only the first inner exception of a flattened AggregateException is mapped; the
                // others are ignored.
                pException = (pException as AggregateException).Flatten().InnerException;
            }

            if (pException is SyncException)
            {
                result = HandleSyncException(pException as SyncException);
            }
            else if (pException is System.IO.PathTooLongException)
            {
                // PathTooLongException and FileNotFoundException both derive from IOException.
                // They must be tested before the general IOException branch below, or they would
                // become SyncRevert.
                result = SyncHandleResult.PathTooLong;
                error = SyncError.Sync_FileNameTooLong;
            }
            else if (pException is ArgumentException || pException is NotSupportedException)
            {
                // Subclasses of ArgumentException, such as ArgumentNullException, also land here
                // and report InvalidCharacters.
                result = SyncHandleResult.InvalidCharacters;
                error = SyncError.Local_InvalidCharacters;
            }
            else if (pException is System.IO.FileNotFoundException)
            {
                // A missing file is treated like a SyncException for path not found, which raises
                // a special exception instead of a sync problem.
                result = HandleSyncException(new SyncException(ResponseCode.Error_PathNotFoundLocalOrRemote, pException, ""));
                // No sync problem is raised for a missing file, so this error only appears in the
                // log message below.
                error = SyncError.Local_FileDoesntExist;
            }
            else if (pException is VirusException)
            {
                result = SyncHandleResult.Virus;
                error = SyncError.Local_Virus;
            }
            else if (pException is UnauthorizedAccessException)
            {
                // Access and IO errors become SyncRevert special exceptions, so here no sync
                // problem is raised for the user.
                pException = new SyncException(ResponseCode.Error_SyncRevert, pException.Message);
                result = HandleSyncException(pException as SyncException);
            }
            else if (pException is System.IO.IOException)
            {
                pException = new SyncException(ResponseCode.Error_SyncRevert, pException.Message);
                result = HandleSyncException(pException as SyncException);
            }

            // A sync problem is raised only for the exceptions that were not handed to
            // HandleSyncException, which decides that case on its own.
            if (!(pException is SyncException) && !(pException is System.IO.FileNotFoundException))
            {
                CreateSyncProblem(error, pException.Message);
            }

            // For exceptions routed through HandleSyncException, the error here stays Sync_Fail,
            // because that method keeps its own error value.
            string message = "[" + CompareEvent.Event.EventType + "] [" + CompareEvent.Event.SyncDirection + "] sync handler for path \"" + CompareEvent.Event.Path + "\" failed. SyncProblem error: [" + error.ToString() + "]";
            message += Environment.NewLine + " --> " + pException.Message;
            syncLog.Error(message);

            return result;
        }

        private SyncHandleResult HandleSyncException(SyncException pException)
        {
            // Example: Error_InUse leaves this method as Locked, with Local_FileLocked raised
            // through OnFailedPath.
            SyncHandleResult result = SyncHandleResult.FailedPath;
            SyncError error = SyncError.Sync_Fail;
            bool shouldTriggerSyncProblem = false;

            switch (pException.Code)
            {
                case ResponseCode.Error_DirectoryNotEmpty:
                    result = SyncHandleResult.DirectoryNotEmpty;
                    // A directory that is not empty is reported to the user with the
                    // recycle-bin-full error.
                    error = SyncError.Local_RecycleBinFull;
                    shouldTriggerSyncProblem = true;
                    break;
                case ResponseCode.Error_InfectedFile:
                    result = SyncHandleResult.Virus;
                    error = SyncError.Local_Virus;
                    shouldTriggerSyncProblem = true;
                    break;
                case ResponseCode.Error_Permissions:
                    result = SyncHandleResult.PermissionsDenied;
                    error = SyncError.Sync_PermissionsDenied;
                    shouldTriggerSyncProblem = true;
                    break;
                case ResponseCode.Error_WrongFileName:
                    result = SyncHandleResult.InvalidCharacters;
                    error = SyncError.Local_InvalidCharacters;
                    shouldTriggerSyncProblem = true;
                    break;

                // These codes raise OnSpecialException instead of a sync problem, and the result
                // stays FailedPath.
                case ResponseCode.Error_InProgress:
                case ResponseCode.Error_PathNotFoundLocalOrRemote:
                case ResponseCode.Error_UnknownServerError:
                case ResponseCode.Error_NoCompareId:
                case ResponseCode.Error_OutOfOrderEvent:
                case ResponseCode.Error_UnsuccessfulAuthentication:
                case ResponseCode.Error_SyncRevert:
                case ResponseCode.Error_UnknownCompareState:
                case ResponseCode.Error_SyncCancelled:
                    InvokeOnSpecialException(this, new SyncHandleSpecialExceptionEventArgs(CompareEvent.Event, pException.Code));
                    break;

                // Despite its success-style name, this code maps to ClientDisconnected and raises
                // a special exception.
                case ResponseCode.Successfull_NodesDontMatchAndDestinationNewer:
                    result = SyncHandleResult.ClientDisconnected;
                    InvokeOnSpecialException(this, new SyncHandleSpecialExceptionEventArgs(CompareEvent.Event, pException.Code));
                    break;
                case ResponseCode.Error_InUse:
                    result = SyncHandleResult.Locked;
                    error = SyncError.Local_FileLocked;
                    shouldTriggerSyncProblem = true;
                    break;
                case ResponseCode.Error_IncompatibleCaseSensitivity:
                    result = SyncHandleResult.IncompatibleCaseSensitivity;
                    error = SyncError.Local_IncompatibleCaseSenstivity;
                    shouldTriggerSyncProblem = true;
                    break;
                case ResponseCode.Error_AccountStorageQuotaExceededLocally:
                    result = SyncHandleResult.QuotaExceeded;
                    error = SyncError.QuotaExceeded;
                    shouldTriggerSyncProblem = true;
                    break;

                // SyncDone keeps the result as FailedPath but raises no problem and no special
                // event.
                case ResponseCode.Successfull_SyncDone:
                    // success
                    break;

                // Any unlisted code raises a generic Sync_Fail problem.
                default:
                    shouldTriggerSyncProblem = true;
                    break;
            }

            // Every code is logged as an error, including Successfull_SyncDone.
            syncLog.Error("SyncException code: " + pException.Code.ToString());

            if (shouldTriggerSyncProblem)
            {
                CreateSyncProblem(error, pException.Message);
            }

            return result;
        }

        /// <summary>
        /// Stores the value as given. Run itself never changes ETA after its initial zero.
        /// </summary>
        public void UpdateETA(TimeSpan eta)
        {
            ETA = eta;
        }

        public override string ToString()
        {
            // The flags are included, so each Run log line shows the state at that moment. For
            // example, the completion log shows Busy false and Completed true.
            SyncLib.DB.Models.Event eve = this.CompareEvent.Event;
            return $"[Path:{eve.Path}] [Parent:{eve.Parent}] [EventType:{eve.EventType}] [Nodetype:{eve.NodeType}] [Started:{this.HasStarted}] [Busy:{this.IsBusy}] [Completed:{this.IsCompleted}] ";
        }
    }
}
