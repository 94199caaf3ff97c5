/*
 * Runs queued sync actions on a fixed pool of worker tasks and tracks when the number of executed
 * actions matches the number of handlers it was built with. Callers enqueue through AddAction,
 * then Start launches one ProcessNextAction loop per allowed concurrent action, each blocking on
 * the shared collection until an item arrives or _CompletedCancellationSource fires. That source
 * is cancelled by Stop, Clear, the caller's token, the ExecutionStopped getter or the last
 * executed action, which is how idle workers are released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Logging;

namespace SyncLib.Client.Syncing
{

    public class AsyncHandlerQueue : IDisposable
    {
        public bool Disposed { get; protected set; }
        private static readonly ILog Log = LogManager.GetClassLogger(typeof(AsyncHandlerQueue));

        /// <summary>
        /// Shared by every worker; Clear replaces it with a new empty collection rather than
        /// draining it, so pending actions are dropped.
        /// </summary>
        private BlockingCollection<ExecutableSyncAction> _ActionQueue = new BlockingCollection<ExecutableSyncAction>();

        private bool _Pause = false;

        List<ThreadInUse> _ThreadsInUse = new List<ThreadInUse>();

        private CancellationTokenSource _CancellationSource = new CancellationTokenSource();
        /// <summary>
        /// Exists to wake workers blocked in TryTake: cancelling it makes the blocking take throw
        /// OperationCanceledException, after which each worker re-checks IsCancelled and
        /// HasCompleted.
        /// </summary>
        private CancellationTokenSource _CompletedCancellationSource = new CancellationTokenSource();
        private CancellationTokenRegistration _RegistrationToken;
        private CancellationToken _SyncCancellationToken;

        private int _TotalHandlers;
        /// <summary>
        /// Incremented once per taken action whether it succeeded or threw, so HasCompleted counts
        /// attempts, not successes.
        /// </summary>
        private int _ExecutedHandlers;

        #region Properties
        /// <summary>
        /// True while at least one worker is inside its processing loop; Running is set at loop
        /// entry and cleared after the loop exits.
        /// </summary>
        public bool IsBusy => _ThreadsInUse.Any(t => t.Running);

        public bool IsCancelled => _SyncCancellationToken.IsCancellationRequested || _CancellationSource.Token.IsCancellationRequested;
        /// <summary>
        /// Reading this property has a side effect: once the queue is cancelled or complete it
        /// cancels _CompletedCancellationSource, releasing any worker still blocked waiting for an
        /// action.
        /// </summary>
        public bool ExecutionStopped
        {
            get
            {
                var result = IsCancelled || HasCompleted;

                if (result)
                {
                    if (!_CompletedCancellationSource.IsCancellationRequested)
                    {
                        _CompletedCancellationSource.Cancel();
                    }
                }

                return result;
            }
        }

        

        /// <summary>
        /// Compares the executed count with the handler count copied at construction; with three
        /// handlers it becomes true once the third action has run, and with an empty handler queue
        /// it is true from the start.
        /// </summary>
        public bool HasCompleted => _AllHandlers.Count == _ExecutedHandlers;


        private Queue<ISyncHandler> _AllHandlers = new Queue<ISyncHandler>();

        #endregion Properties

        private ExecutableSyncAction? _CurrentAction;


        /// <summary>
        /// Points the sync token at this instance's own source; the public constructor chains here
        /// and then overwrites it with the caller's token.
        /// </summary>
        private AsyncHandlerQueue()
        {
            _SyncCancellationToken = _CancellationSource.Token;

        }

        public AsyncHandlerQueue(Queue<ISyncHandler> handlers, CancellationToken cst):this()
        {
            lock (_AllHandlers)
            {
                // Copies the caller's queue, so later changes to it do not alter the count
                // HasCompleted compares against.
                _AllHandlers = new Queue<ISyncHandler>(handlers);
            }
            _SyncCancellationToken = cst;


            // The callback reads _CompletedCancellationSource when it runs, so it cancels
            // whichever source Start created last; for a default token it never runs.
            _RegistrationToken = cst.Register(() =>
            {
                _CompletedCancellationSource.Cancel();
                _RegistrationToken.Dispose();
            });
        }

        public void AddAction(ISyncHandleAction action)
        {
            var result = _ActionQueue.TryAdd(new ExecutableSyncAction() { Action = action });
            if (!result)
            {
                Log.Debug("Could not add action to the async handler queue");
            }
        }

        public void AddAction(ISyncHandleAction action, ISyncHandleAction caller)
        {
            // The caller is stored with the action so the worker later invokes Execute(caller)
            // instead of Execute().
            var result = _ActionQueue.TryAdd(new ExecutableSyncAction() { Action = action, Caller = caller });
            if (!result)
            {
                Log.Debug("Could not add action to the async handler queue");
            }
        }

        /// <summary>
        /// Creates workers only when none are listed, so repeated calls do not multiply them; after
        /// Stop or Clear has emptied the list it makes fresh token sources first, because the old
        /// ones are already cancelled. With the default MaxConcurrentActions of 10, ten workers
        /// start.
        /// </summary>
        public void Start()
        {
            _Pause = false;

            if (_ThreadsInUse.Count == 0)
            {
                _CancellationSource = new CancellationTokenSource();
                _CompletedCancellationSource = new CancellationTokenSource();
                var maxActions = AsyncHandlerQueueController.Instance.MaxConcurrentActions;
                for (var i = 0; i < maxActions; i++)
                {
                    var threadInUse = new ThreadInUse();
                    _ThreadsInUse.Add(threadInUse);

                    // Task.Run is given the sync token, so a token that is already cancelled means
                    // the worker never starts.
                    threadInUse.Thread = Task.Run(async () =>
                    {
                        await ProcessNextAction(threadInUse);
                    },_SyncCancellationToken);
                }
            }
        }

        public void Stop()
        {
            _CancellationSource.Cancel();
            _CompletedCancellationSource.Cancel();
            // Waits for the workers before the list is cleared.
            Task.WaitAll(_ThreadsInUse.Select(ttu=>ttu.Thread).ToArray(), TimeSpan.FromSeconds(10));
            // The list is cleared even if the 10-second wait timed out, which lets a later Start
            // create new workers.
            _ThreadsInUse.Clear();
        }

        public void Clear()
        {
            _CancellationSource.Cancel();
            _CompletedCancellationSource.Cancel();

            Task.WaitAll(_ThreadsInUse.Select(ttu => ttu.Thread).ToArray(), TimeSpan.FromSeconds(10));
            _ThreadsInUse.Clear();

            // Unlike Stop, this also discards every action still waiting by swapping in a new
            // collection.
            _ActionQueue = new BlockingCollection<ExecutableSyncAction>();
        }

        private async Task ProcessNextAction(ThreadInUse threadInUse)
        {
            threadInUse.Running = true;
            while (!IsCancelled && !HasCompleted)
            {
                try
                {
                    // A -1 timeout blocks until an item arrives or the wake-up token is cancelled,
                    // which throws. An item taken while _Pause is set is removed but neither
                    // executed nor counted.
                    if (_ActionQueue.TryTake(out var executableAction, -1, _CompletedCancellationSource.Token) && !_Pause)
                    {
                        _CurrentAction = executableAction;

                        try
                        {
                            if (executableAction.Caller == null)
                            {
                                await executableAction.Action.Execute();
                            }
                            else
                            {
                                await executableAction.Action.Execute(executableAction.Caller);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged and swallowed so one failing action does not end
                            // the worker loop.
                            Log.Debug(ex);
                        }
                        finally
                        {
                            // The increment is atomic across workers.
                            Interlocked.Increment(ref _ExecutedHandlers);
                            // The action that brings the count level with the handler count
                            // cancels the wake-up source, so the other, still blocked workers
                            // leave TryTake and see HasCompleted.
                            if (HasCompleted)
                            {
                                _CompletedCancellationSource.Cancel();
                            }
                            _CurrentAction = null;
                        }
                    }
                    else
                    {
                        Log.Error("[TRY TAKE] failed in async handler queue");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Reached when the wake-up source is cancelled; the loop condition then
                    // decides whether this worker exits.
                    _RegistrationToken.Dispose();               
                }
            }
            threadInUse.Running = false;
        }

        private class ThreadInUse
        {
            public bool Running { get; set; }
            public Task Thread { get; set; }
        }

        private struct ExecutableSyncAction
        {
            public ISyncHandleAction Action;
            public ISyncHandleAction Caller;

            /// <summary>
            /// Equality looks at Action only; the cast sits in a try so any failure yields false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (this.GetType() != obj.GetType())
                {
                    return false;
                }

                try
                {
                    var action = (ExecutableSyncAction)obj;
                    return this.Action.Equals(action.Action);
                }
                catch
                {
                    return false;
                }
            }

            public override int GetHashCode()
            {
                // Unchecked so the seed-21, multiplier-7 combination wraps on overflow instead of
                // throwing; a null member contributes 0.
                unchecked
                {
                    int hash = 21;
                    hash = (hash * 7) + (this.Action == null ? 0 : this.Action.GetHashCode());
                    hash = (hash * 7) + (this.Caller == null ? 0 : this.Caller.GetHashCode());

                    return hash;
                }
            }
   
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Perform cleanup when the object is being disposed either through an explicit call to the dispose method, or when the using is left.
        /// </summary>
        /// <param name="disposing"><c>True</c> if disposing.</param>
        /// <remarks>When disposing, dispose everything the object has ownership of. When not disposing, release all all unmanaged resources the object has ownership of.</remarks>
        public void Dispose(bool disposing)
        {
            if (Disposed) return;

            try
            {
                this._RegistrationToken.Dispose();
            }
            catch (Exception)
            {

                Log.Debug("Could not cleanup the RegistrationToken in AsyncHandlerQueue");
            }

        }
    }
}
