using System;
using System.IO;
using System.Diagnostics;

using Problems.Sync;

using SyncLib.Event;
using SyncLib.Replica;
using SyncLib.DB.Models;

using Messaging;
using Messaging.Enum;

using Logging;

namespace SyncLib.Syncing
{
    /// <summary>
    /// Represents the work to be done to sync a single file/folder.
    /// </summary>
    public abstract class SyncHandler : ISyncHandler, IIdentifiable
    {
        /// <summary>
        /// The logger for SyncHandler
        /// </summary>
        protected ILog syncLog { get; set; }

        /// <summary>
        /// The count of completed transactions for this eta calculation
        /// </summary>
        protected const uint ELAPSED_TUNOVER_COUNT = 10;

        /// <summary>
        /// The associated compareEvent
        /// </summary>
        public ICompareEvent CompareEvent { get; private set; }

        /// <summary>
        /// The associated local replica which performsSync
        /// </summary>
        public ILocalReplica LocalReplica { get; private set; }

        /// <summary>
        /// The associated remote replica which the sync happens with
        /// </summary>
        public IRemoteReplica RemoteReplica { get; private set; }
        
        /// <summary>
        /// The progression of the handler
        /// </summary>
        public double Progress { get; protected set; }

        /// <summary>
        /// The interval of the eta timer in ms
        /// </summary>
        protected const int TIMER_INTERVAL = 2000;

        #region ISyncHandler

        /// <summary>
        /// Invoked on the start
        /// </summary>
        public event EventHandler<SyncHandleEventArgs> OnStart;

        /// <summary>
        /// Invoked after the report
        /// </summary>
        public event EventHandler<SyncHandleEventArgs> OnComplete;

        /// <summary>
        /// Invoked on confilcts
        /// </summary>
        public event EventHandler<SyncHandleEventArgs> OnConflict;

        /// <summary>
        /// Invoked on non conflict FailedErrors
        /// </summary>
        public event EventHandler<SyncHandleErrorEventArgs> OnFailedPath;

        /// <summary>
        /// Invoked when there is a not expected exception that should trigger a special action (permissionerror)
        /// </summary>
        public event EventHandler<SyncHandleSpecialExceptionEventArgs> OnSpecialException;

        /// <summary>
        /// Invokes OnStart
        /// </summary>
        /// <param name="o">object</param>
        /// <param name="e">eventargs</param>
        protected void InvokeOnStart(object o, SyncHandleEventArgs e)
        {
            // Copying the delegate first avoids a race where the last subscriber leaves between
            // the null check and the call.
            var handler = OnStart;
            handler?.Invoke(o, e);
        }

        /// <summary>
        /// Invokes OnComplete
        /// </summary>
        /// <param name="o">object</param>
        /// <param name="e">eventargs</param>
        protected void InvokeOnComplete(object o, SyncHandleEventArgs e)
        {
            var handler = OnComplete;
            handler?.Invoke(o, e);
        }

        /// <summary>
        /// Invokes OnConflict
        /// </summary>
        /// <param name="o">object</param>
        /// <param name="e">eventargs</param>
        protected void InvokeOnConflict(object o, SyncHandleEventArgs e)
        {
            var handler = OnConflict;
            handler?.Invoke(o, e);
        }

        /// <summary>
        /// Inoves OnFailedPath
        /// </summary>
        /// <param name="o">object</param>
        /// <param name="e">eventargs</param>
        protected void InvokeOnFailedPath(object o, SyncHandleErrorEventArgs e)
        {
            var handler = OnFailedPath;
            handler?.Invoke(o, e);
        }

        /// <summary>
        /// Invokes OnSpecialException
        /// </summary>
        /// <param name="o">object</param>
        /// <param name="e">eventargs</param>
        protected void InvokeOnSpecialException(object o, SyncHandleSpecialExceptionEventArgs e)
        {
            var handler = OnSpecialException;
            handler?.Invoke(o, e);
        }

        /// <summary>
        /// The unique Id of this handler instance
        /// </summary>
        public Guid UniqueId { get; private set; } = System.Guid.NewGuid();

        /// <summary>
        /// The associated syncJId
        /// </summary>
        public Guid SyncId { get; private set; }

        /// <summary>
        /// Determiens whether the handler has finished
        /// </summary>
        public bool IsCompleted { get; protected set; } = false;

        /// <summary>
        /// Determiens whether the handler is active
        /// </summary>
        public bool IsBusy { get; protected set; } = false;

        /// <summary>
        /// Determiens whether the handler was successfully started
        /// </summary>
        public bool HasStarted { get; protected set; } = false;

        #endregion

        /// <summary>
        /// the cache of remote/local tree
        /// </summary>
        protected ISyncNodeCache nodeCache;

        /// <summary>
        /// The elapsed time for eta
        /// </summary>
        public TimeSpan ETA { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// Smallest value for Completed Syncs
        /// </summary>
        public const int COMPLETED_PROGRESS_VALUE = 100;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="UniqueSyncjobId">The associated unique syncjob Id</param>
        /// <param name="pEvent">The associated event</param>
        /// <param name="pLocal">The local replica</param>
        /// <param name="pRemote">The remote replica</param>
        /// <param name="nodeCache">The local filelist cache</param>
        /// <param name="logger">A specific logger</param>
        public SyncHandler(IIdentifiable UniqueSyncjobId, ICompareEvent pEvent, ILocalReplica pLocal, IRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog logger)
        {
            SyncId = UniqueSyncjobId.UniqueId;
            this.CompareEvent = pEvent;

            this.LocalReplica = pLocal;
            this.RemoteReplica = pRemote;
            this.nodeCache = nodeCache;
            this.syncLog = logger;
        }

        /// <summary>
        /// Performs the actual sync work of the handler
        /// </summary>
        /// <returns>The syncHandleResult</returns>
        protected abstract SyncHandleResult Handle();

        /// <summary>
        /// Starts the Synchandler
        /// </summary>
        public void Run()
        {
            // The flags are set before any listener runs, so OnStart handlers already see the
            // handler as started and busy.
            this.HasStarted = true;
            this.IsBusy = true;
            Stopwatch sw = Stopwatch.StartNew();
            var syncHandleResult = SyncHandleResult.Unknown;
            bool timingStarted = false;
            try
            {
                // Subscribe handler to speed calculation
                EtaAndProgressManager.Instance.GetSessionByGuid(SyncId).StartTimingHandler(this);
                timingStarted = true;
                OnStart?.Invoke(this, SyncHandleEventArgs.GetEventArgs(CompareEvent));
            }
            catch (Exception ex)
            {
                // Once the ETA timing has started, a failed setup still stops it and tells the
                // listeners waiting for completion.
                syncHandleResult = SyncHandleResult.HandlerRunStartFailed;
                IsBusy = false;
                IsCompleted = true;
                sw.Stop();
                syncLog.Debug($"Exception occured when startting the run of hander {ToString()}", ex);
                syncLog.Info($"[HANDLER TIME] {ToString()}: setup failed in {sw.Elapsed.ToString()} ", ex);
                if (timingStarted)
                {
                    Completed();
                    OnComplete?.Invoke(this, SyncHandleEventArgs.GetEventArgs(CompareEvent, syncHandleResult));
                }
                return;
            }
            try
            {
                // Any exception from Handle, AggregateException included, is turned into a result
                // code instead of leaving Run.
                syncHandleResult = Handle();
            }
            catch (Exception ex)
            {
                syncHandleResult = HandleException(ex);
            }
            finally
            {
                try
                {
                    // Completed runs before OnComplete so Progress is 100 and the session is
                    // updated when listeners get the result; the inner finally clears IsBusy even
                    // if either step throws.
                    Completed();
                    OnComplete?.Invoke(this, SyncHandleEventArgs.GetEventArgs(CompareEvent, syncHandleResult));
                }
                finally
                {
                    IsBusy = false;
                    IsCompleted = true;
                }
            }
            sw.Stop();
            syncLog.Debug($"[HANDLER TIME] {ToString()}: Completed in {sw.Elapsed.ToString()} ");
        }

        /// <summary>
        /// Is called as soon as the handler has finished 
        /// </summary>
        protected virtual void Completed()
        {
            // Forces 100 whatever the outcome, so a failed handler also counts as finished in
            // overall progress.
            Progress = COMPLETED_PROGRESS_VALUE;
            /// Unsubscribe from speed calculation
            EtaAndProgressManager.Instance.GetSessionByGuid(SyncId).StopTimingHandler(this);
            EtaAndProgressManager.Instance.GetSessionByGuid(SyncId).HanlerCompleted(this);
        }

        /// <summary>
        /// Creates a sync problem and adds it to the database
        /// </summary>
        /// <param name="error">Error</param>
        /// <param name="message">Message</param>
        private void CreateSyncProblem(SyncError error, string message)
        {
            // Only register error, dont handle the event. The handler will handle it now
            InvokeOnFailedPath(this, new SyncHandleErrorEventArgs(CompareEvent.Event, error));
        }

        private void TriggerSpecialAction(SyncError error, string message)
        {
            InvokeOnFailedPath(this, new SyncHandleErrorEventArgs(CompareEvent.Event, error));
        }

        /// <summary>
        /// Handles a new exception always return FaliedHandler
        /// </summary>
        /// <param name="pException">The exception that occurs</param>
        /// <returns>The syncHandleResult</returns>
        private SyncHandleResult HandleException(Exception pException)
        {
            var syncHandleResult = SyncHandleResult.FailedPath;
            var syncErrorCode = SyncError.Unknown;

            // Flatten then InnerException keeps only the first inner exception; any others are
            // dropped from handling and logging.
            if (pException is AggregateException)
                pException = (pException as AggregateException).Flatten().InnerException;
            // Order matters: FileNotFoundException and DirectoryNotFoundException both derive from
            // IOException, so they must be tested before the IOException branch or they would be
            // reported as access warnings.
            if (pException is SyncException)
            {
                syncHandleResult = HandleSyncException(pException as SyncException);
            }
            else if (pException is PathTooLongException)
            {
                syncHandleResult = SyncHandleResult.PathTooLong;
                syncErrorCode = SyncError.PathTooLong;
            }
            else if (pException is ArgumentException || pException is NotSupportedException)
            {
                syncHandleResult = SyncHandleResult.InvalidCharacters;
                syncErrorCode = SyncError.InvalidCharacters;
            }
            else if (pException is FileNotFoundException)
            {
                // Sent through HandleSyncException as NotFound, which raises a special exception
                // instead of a sync problem; the check below also skips CreateSyncProblem for this
                // type.
                syncHandleResult = HandleSyncException(new SyncException(ResponseCode.NotFound, pException));
                syncErrorCode = SyncError.FileNotExisting;
            }
            else if (pException is VirusException)
            {
                syncHandleResult = SyncHandleResult.Virus;
                syncErrorCode = SyncError.VirusFoundWhileDownload;
            }
            else if (pException is UnauthorizedAccessException)
            {
                pException = new SyncException(ResponseCode.AccessDeniedWarning, pException.Message);
                syncHandleResult = HandleSyncException(pException as SyncException);
            }
            else if (pException is IOException) //also catches DirectoryNotFound
            {
                pException = new SyncException(ResponseCode.AccessDeniedWarning, pException.Message);
                syncHandleResult = HandleSyncException(pException as SyncException);
            }

            // Exceptions handled as SyncException already reported themselves in
            // HandleSyncException, so this avoids a second sync problem; unknown exceptions end
            // here with SyncError.Unknown.
            if (!(pException is SyncException) && !(pException is FileNotFoundException))
                CreateSyncProblem(syncErrorCode, pException.Message);

            var x = $"[{CompareEvent.Event.EventType}] [{CompareEvent.Event.SyncDirection}] sync handler for path \"{CompareEvent.Event.Path}\" failed. SyncProblem error: [{syncErrorCode.ToString()}]{Environment.NewLine} --> {pException.Message}";

            syncLog.Error(x);
            return syncHandleResult;
        }

        /// <summary>
        /// Handles a syncexceoption
        /// </summary>
        /// <param name="pException">The exceptiton to handle</param>
        /// <returns>The resulting result</returns>
        private SyncHandleResult HandleSyncException(SyncException pException)
        {
            var syncHandleResult = SyncHandleResult.FailedPath;
            var syncErrorCode = SyncError.Unknown;
            bool failed = false;
            // Cases with failed = true become a sync problem for the user; the grouped special
            // codes only raise OnSpecialException and leave the result at FailedPath, except
            // ClientDisconnected; IgnorePath does neither.
            switch (pException.Code)
            {
                case ResponseCode.FileLocked:
                    syncHandleResult = SyncHandleResult.FailedPath;
                    syncErrorCode = SyncError.Unknown;
                    failed = true;
                    break;
                case ResponseCode.VirusCheckError:
                    syncHandleResult = SyncHandleResult.Virus;
                    syncErrorCode = SyncError.VirusFoundWhileDownload;
                    failed = true;
                    break;
                case ResponseCode.AccessDenied:
                    syncHandleResult = SyncHandleResult.PermissionsDenied;
                    syncErrorCode = SyncError.CannotCreateFileOrDirectory;
                    failed = true;
                    break;
                case ResponseCode.InvalidCharacters:
                    syncHandleResult = SyncHandleResult.InvalidCharacters;
                    syncErrorCode = SyncError.InvalidCharacters;
                    failed = true;
                    break;
                case ResponseCode.NotEnoughSpace:
                case ResponseCode.NotFound:
                case ResponseCode.Error:
                case ResponseCode.Exception:
                case ResponseCode.Argument:
                case ResponseCode.FlagIgnored:
                case ResponseCode.HandshakeError:
                case ResponseCode.AccessDeniedWarning:
                case ResponseCode.ModelException:
                case ResponseCode.Unknown:
                    InvokeOnSpecialException(this, new SyncHandleSpecialExceptionEventArgs(this.CompareEvent.Event, pException.Code));
                    break;
                case ResponseCode.ClientDisconnected:
                    syncHandleResult = SyncHandleResult.ClientDisconnected;

                    InvokeOnSpecialException(this, new SyncHandleSpecialExceptionEventArgs(this.CompareEvent.Event, pException.Code));
                    break;
                case ResponseCode.FileAlreadyLocked:
                    syncHandleResult = SyncHandleResult.Locked;
                    syncErrorCode = SyncError.FileLocked;
                    failed = true;
                    break;
                case ResponseCode.NegativeArgument:

                    syncHandleResult = SyncHandleResult.IncompatibleCaseSensitivity;
                    syncErrorCode = SyncError.IncompatibleCase;
                    failed = true;
                    break;
                case ResponseCode.IgnorePath:
                    // Nothing happens
                    break;
                // Any code not listed becomes a FailedPath problem with SyncError.Unknown.
                default:
                    failed = true;
                    break;
            }
            syncLog.Error("SyncException code: " + pException.Code);
            if (failed)
                CreateSyncProblem(syncErrorCode, pException.Message);

            return syncHandleResult;
        }

        /// <summary>
        /// Updates eta
        /// </summary>
        /// <param name="eta">new eta</param>
        public void UpdateETA(TimeSpan eta)
        {
            ETA = eta;
        }

        /// <summary>
        /// Overrides tostring
        /// </summary>
        /// <returns>An overidden string for diagnostic usage</returns>
        public override string ToString()
        {
            var evt = CompareEvent.Event;
            return string.Format("[Path:{0}] [Parent:{1}] [EventType:{2}] [Nodetype:{3}] [Started:{4}] [Busy:{5}] [Completed:{6}] ",
                    evt.Path, evt.Parent, evt.EventType, evt.NodeType, HasStarted, IsBusy, IsCompleted);
        }
    }
}
