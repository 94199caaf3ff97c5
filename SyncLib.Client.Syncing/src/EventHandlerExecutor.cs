/*
 * Turns compare events into sync handlers and runs them, either one at a time or through the
 * shared async queue controller. AddEvents must come before Execute or ExecuteAsync. It first
 * fills the node cache with node info, unless this is a full sync. It then builds one handler per
 * event and an action per handler, and links those actions. Each handler's events are re-raised
 * through this executor's events. Both run paths drain the handler queue and then finish the
 * progress session keyed by UniqueId. A single cancellation token stops node fetching, the handler
 * loop and the wait on the async queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IO.Path;
using Logging;
using Messaging.Enum;
using DaldeNor;
using Problems.Sync;
using SyncLib.DB;
using Sync.Node;
using Sync.Replica;

namespace SyncLib.Client.Syncing
{
    using DB = SyncLib.DB;
    /// <summary>
    /// Runs the sync handlers for one sync job; UniqueId is copied from that job's identifier and
    /// also keys its progress session.
    /// </summary>
    public class EventHandlerExecutor : ITokenCancelled, IIdentifiable
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(EventHandlerExecutor));
        /// <summary>
        /// Guards against starting a second run while one is in progress; both run paths clear it
        /// when they finish or fail.
        /// </summary>
        private bool _Executing;
        private readonly ILocalReplica _localReplica;
        private readonly IRemoteReplica _remoteReplica;
        /// <summary>
        /// Handlers run in first-in, first-out order; only the dequeue in ExecuteHandlers takes a
        /// lock on this queue.
        /// </summary>
        private Queue<ISyncHandler> _SyncHandlers = new Queue<ISyncHandler>();
        /// <summary>
        /// Holds actions in creation order until LinkSyncActionHandlers replaces the list with the
        /// linker's result.
        /// </summary>
        private List<ISyncHandleAction> _SyncHandlersActions = new List<ISyncHandleAction>();
        private CancellationToken _CancellationToken;

        private readonly ILog syncLog;
        private readonly IIdentifiable uniqueSyncIde;
        private readonly ISyncNodeCache nodeCache;

        public ISyncHandlerFactory SyncHandlerFactory { get; set; }
        public ISyncHandleActionFactory SyncHandleActionFactory { get; set; }

        public event EventHandler<SyncHandleEventArgs> OnStart;
        public event EventHandler<SyncHandleEventArgs> OnComplete;
        public event EventHandler<SyncHandleEventArgs> OnConflict;
        public event EventHandler<SyncHandleErrorEventArgs> OnFailedPath;
        public event EventHandler<SyncHandleSpecialExceptionEventArgs> OnSpecialException;

        public int Count { get { return SyncHandlers.Count; } }
        public Queue<ISyncHandler> SyncHandlers { get => _SyncHandlers; private set => _SyncHandlers = value; }
        public List<ISyncHandleAction> SyncHandlersActions { get => _SyncHandlersActions; private set => _SyncHandlersActions = value; }
        public Guid UniqueId { get; private set; }

        public bool IsFullSync { get; set; } = false;

        /// <summary>
        /// With the default CancellationToken.None this is never true.
        /// </summary>
        public bool IsCancelled => _CancellationToken.IsCancellationRequested;

        public EventHandlerExecutor(ILog logger, ILocalReplica local, IRemoteReplica remote, ISyncNodeCache nodeCache, IIdentifiable uniqueSyncIde)
        {
            this.syncLog = logger;
            this._localReplica = local;
            this._remoteReplica = remote;
            this.uniqueSyncIde = uniqueSyncIde;
            this.UniqueId = uniqueSyncIde.UniqueId;
            SetToken(CancellationToken.None);
            this.nodeCache = nodeCache;
        }

        /// <summary>
        /// Chains to the first constructor, which sets CancellationToken.None, then replaces it
        /// with the given token.
        /// </summary>
        public EventHandlerExecutor(ILog logger, ILocalReplica local, IRemoteReplica remote, ISyncNodeCache nodeCache, IIdentifiable uniqueSyncIde, CancellationToken cancellationSource) : this(logger, local, remote, nodeCache, uniqueSyncIde)
        {
            this.SetToken(cancellationSource);
        }

        /// <summary>
        /// Node info is fetched before handlers are built, because each handler is created with the
        /// node cache that this step fills.
        /// </summary>
        public void AddEvents(List<ICompareEvent> events)
        {
            GetNodeInfoForHandlersWhenNotFullSyncing(events);
            ConstructHandlers(events);

            // The progress session must already exist for UniqueId; this call does not create it.
            EtaAndProgressManager.Instance.GetSessionByGuid(UniqueId).AddHandlers(SyncHandlers);
        }

        private void ConstructHandlers(List<ICompareEvent> events)
        {
            syncLog?.Info($"Creating handlers from events..");
            // A return inside this lambda only skips one event, but once either replica is
            // cancelled every remaining event is skipped, and no handler is built for it.
            events.ForEach(@event =>
            {
                if (_localReplica.SyncCancellationToken.IsCancellationRequested || _remoteReplica.SyncCancellationToken.IsCancellationRequested)
                {   // Reverting or being cancelled
                    return;
                }
                ISyncHandler handler = SyncHandlerFactory.CreateHandler(uniqueSyncIde, @event, _localReplica, _remoteReplica, nodeCache, syncLog);
                if (handler != null)
                {
                    AddCallbacksToHandler(handler);
                    AddHandlerToCorrectList(handler, @event);
                }
                else
                {
                    syncLog?.Error("Failed to create a handler for event " + DeepObjectLog.GetObjectState(@event.Event));
                    // A failed handler creation is reported as a failed path with Sync_Fail rather
                    // than thrown, so the remaining events are still processed.
                    OnFailedPath?.Invoke(this, new SyncHandleErrorEventArgs(@event.Event, SyncError.Sync_Fail));
                }
            });
            syncLog?.Info("Linking handlers..");
            // Linking runs once, after every action exists, so the linker sees the whole batch.
            LinkSyncActionHandlers();
            syncLog?.Info(string.Format("{0} handler(s) created", SyncHandlers.Count));
        }

        private void GetNodeInfoForHandlersWhenNotFullSyncing(List<ICompareEvent> events)
        {
            // For a full sync no node info is prefetched, so handlers start from whatever the node
            // cache already holds.
            if (IsFullSync)
            {
                return;
            }

            // We don't get the node info for the events that come from a FULLSYNC because of
            // hidden folders that are going to be skipped by the local replica anyway (when getting nodes from them)
            // and the information about their sizes will not be used.
            try
            {
                // Events whose sync type is neither LocalChange nor RemoteChange get no node info
                // here.
                var localEvents = events.Where(e => e.Event.GetSyncType() == SyncLib.DB.SyncPathType.LocalChange).ToList();
                var remoteEvents = events.Where(e => e.Event.GetSyncType() == SyncLib.DB.SyncPathType.RemoteChange).ToList();

                if (localEvents.Count > 0)
                {
                    syncLog?.Info("Get node info for LocalChange Events..");
                    // Local lookups use batches of 5000 and remote lookups use batches of 1000;
                    // both build paths with the local replica's path factory.
                    GetNodesFromEventsInBatch(_localReplica.PathFactory, _localReplica, localEvents, 5000, (n) => { nodeCache.AddLocal(n); });
                }

                if (remoteEvents.Count > 0)
                {
                    syncLog?.Info("Get node info for RemoteChange Events..");
                    GetNodesFromEventsInBatch(_localReplica.PathFactory, _remoteReplica, remoteEvents, 1000, (n) => { nodeCache.AddRemote(n); });
                }
            }
            catch (Exception ex)
            {
                syncLog?.Info(string.Format("Error receiving nodes sizes [Error: {0}]", ex.GetType()));
                log?.Info("Error receiving nodes sizes");
            }
        }

        private void GetNodesFromEventsInBatch(IPathFactory pathFactory, IReplica pReplica, List<ICompareEvent> pEvents, int pBatchSize, Action<IO.INodeInfo> pAction)
        {
            // For example, 12000 events in batches of 5000 give 3 pages; on the last page the
            // index is 10000 and the batch shrinks to 2000.
            double pages = Math.Ceiling((double)pEvents.Count / pBatchSize);
            for (int page = 0; page < pages; ++page)
            {
                ThrowWhenCancelled();

                if (pages > 1)
                {
                    syncLog?.Info($"Getting Nodes for Events: Batch {page + 1}/{pages}");
                }

                int index = page * pBatchSize;
                // This shrinking only happens on the final page, so changing the parameter cannot
                // affect earlier pages.
                if ((page * pBatchSize) + pBatchSize > pEvents.Count)
                {
                    pBatchSize = pEvents.Count - (page * pBatchSize);
                }
                List<ICompareEvent> rangeOfEvents = pEvents.GetRange(index, pBatchSize);
                List<IPath> paths = rangeOfEvents.Select(e => pathFactory.CreateFromRelativePath(e.Event.Path)).ToList();
                try
                {
                    // Paths listed in failed are not reported or retried; only the nodes that came
                    // back are passed on.
                    pReplica.GetNodes(paths, out List<IO.INodeInfo> nodes, out Dictionary<IPath, ResponseCode> failed);
                    if (nodes.Count > 0)
                    {
                        foreach (var node in nodes)
                        {
                            // We are in this loop while a comparison of an huge number of nodes can take a long time,
                            // so we"re enabling cancellation in this place.
                            ThrowWhenCancelled();
                            pAction.Invoke(node);
                        }
                    }
                }
                catch (InvalidOperationException e) when (e.Message.ToLower().Contains("index is running"))
                {   // Index is being built..
                    syncLog?.Info("Index is being built, retrying until it's done.");
                }
                catch (Exception e)
                {
                    if (!_CancellationToken.IsCancellationRequested)
                    {
                        // A failed batch is split and retried in quarters, recursing down to
                        // single paths. For example, a failed range of 1000 is retried as four
                        // batches of 250, and a failing batch of 250 as four of 63, ending with
                        // one of 61.
                        if (pBatchSize > 1)
                        {
                            GetNodesFromEventsInBatch(pathFactory, pReplica, rangeOfEvents, (int)Math.Ceiling((double)pBatchSize / 4), pAction);
                        }

                        // This is logged even after a split retry has fetched some of the range,
                        // and it is skipped entirely when cancellation was requested.
                        syncLog?.Info(string.Format("Error receiving nodes sizes {0}, skip {1} [Error: {2}]", pReplica, pBatchSize, e.GetType()));
                        log.Debug(string.Format("Error receiving nodes sizes {0}, skip {1} from {2} [Error: {3}]", pReplica, pBatchSize, paths.Select(p => p.Relative).Aggregate((p1, p2) => p1 + "," + p2), e.GetType()), e);
                    }
                }
            }
        }

        private void AddHandlerToCorrectList(ISyncHandler handler, ICompareEvent compareEvent)
        {
            if (compareEvent.Event.GetSyncType() == DB.SyncPathType.Failed)
            {
                // Thrown out of the ForEach in ConstructHandlers, so it aborts AddEvents for the
                // remaining events.
                throw new ArgumentException("Sync type from event " + compareEvent.Event.Path + " is Failed Path");
            }
            else
            {
                // The handler is queued even when no action is created for it.
                SyncHandlers.Enqueue(handler);
                // The action receives the token held at this moment; a later SetToken does not
                // reach actions that already exist.
                ISyncHandleAction action = SyncHandleActionFactory.CreateAction(handler, _CancellationToken);
                if (action != null)
                {
                    SyncHandlersActions.Add(action);
                }
                else
                {
                    syncLog?.Error("Failed to create action handler from " + handler.CompareEvent.Event.Path);
                }
            }
        }

        private void LinkSyncActionHandlers()
        {
            SyncHandlersActions = SyncHandlerActionLinker.LinkActions(_SyncHandlersActions);
        }

        private void AddCallbacksToHandler(ISyncHandler handler)
        {
            // The sender passed on is the handler, not this executor, and subscribers are looked
            // up only when the handler raises the event.
            handler.OnStart += (object o, SyncHandleEventArgs e) => OnStart?.Invoke(o, e);
            handler.OnConflict += (object o, SyncHandleEventArgs e) => OnConflict?.Invoke(o, e);
            handler.OnFailedPath += (object o, SyncHandleErrorEventArgs e) => OnFailedPath?.Invoke(o, e);
            handler.OnSpecialException += (object o, SyncHandleSpecialExceptionEventArgs e) => OnSpecialException?.Invoke(o, e);
            handler.OnComplete += (object o, SyncHandleEventArgs e) => OnComplete?.Invoke(o, e);
        }

        private void ClearAllHandlers()
        {
            SyncHandlers.Clear();
            SyncHandlersActions.Clear();
            // Ends the progress session, so it should be the last step of a run.
            EtaAndProgressManager.Instance.GetSessionByGuid(UniqueId).Finish();
        }

        public void Execute()
        {
            if (_Executing)
            {
                syncLog?.Info("handlers already executing, please wait...");
                return;
            }
            syncLog?.Info("Start executing handlers...");
            EtaAndProgressManager.Instance.GetSessionByGuid(UniqueId).Start();
            _Executing = true;
            // Runs on the caller's thread; if ExecuteHandlers throws, _Executing stays true and
            // later calls return early.
            ExecuteHandlers();
            _Executing = false;
            syncLog?.Info("All handlers executed...");
        }

        private void ExecuteHandlers()
        {
            // The loop stops between handlers on cancellation; handlers still queued are then
            // dropped by ClearAllHandlers.
            while (Count > 0 && !_CancellationToken.IsCancellationRequested)
            {
                DateTime start = DateTime.Now;
                ISyncHandler handler = null;
                lock (SyncHandlers)
                {
                    handler = SyncHandlers.Dequeue();
                }
                try
                {
                    syncLog?.Debug("Run handler [" + handler.GetType().FullName + "]");
                    // Waiting with the token throws OperationCanceledException when cancelled, and
                    // the catch below reports that handler as failed.
                    handler.Run().Wait(_CancellationToken);
                    syncLog?.Debug("handler [" + handler.GetType().FullName + "] completed");
                }
                catch (Exception e)
                {
                    // LocalChange is labelled "server" and every other sync type "client" in the
                    // log text.
                    string syncLocation = handler.CompareEvent.Event.GetSyncType() == SyncLib.DB.SyncPathType.LocalChange ? "server" : "client";
                    syncLog?.Error("Failed processing " + syncLocation + " event '" + DeepObjectLog.GetObjectState(handler.CompareEvent.Event) + "'", e);
                    // A failure is published as OnComplete with SyncHandleResult.Failed, so
                    // listeners see one outcome per dequeued handler.
                    OnComplete?.Invoke(this, SyncHandleEventArgs.GetEventArgs(handler.CompareEvent, SyncHandleResult.Failed));
                }

                TimeSpan timeSpan = DateTime.Now - start;
                // Formats the elapsed time as hh:mm:ss.fff, so 1.5 seconds logs as 00:00:01.500;
                // whole days are not shown.
                string hours = timeSpan.Hours.ToString().PadLeft(2, '0') ?? "";
                string minutes = timeSpan.Minutes.ToString().PadLeft(2, '0') ?? "";
                string seconds = timeSpan.Seconds.ToString().PadLeft(2, '0') ?? "";
                string milli = timeSpan.Milliseconds.ToString().PadLeft(3, '0') ?? "";

                syncLog?.Debug($"Action {GetType().FullName} done took {hours}:{minutes}:{seconds}.{milli}");
            }

            ClearAllHandlers();
            _Executing = false;
        }

        public void ExecuteAsync()
        {
            if (_Executing)
            {
                syncLog?.Info("handlers already executing, please wait...");
                return;
            }
            syncLog?.Info("Start executing handlers...");
            EtaAndProgressManager.Instance.GetSessionByGuid(UniqueId).Start();
            _Executing = true;
            try
            {
                // Blocks the caller until the queue controller reports that execution has stopped,
                // or until the token is cancelled.
                ExecuteHandlersParallel().Wait(_CancellationToken);
            }
            catch (OperationCanceledException)
            {
                // The queue is stopped and removed on a best-effort basis, and errors from either
                // call are swallowed so cleanup cannot mask the cancellation.
                try { AsyncHandlerQueueController.Instance.StopQueue(uniqueSyncIde.UniqueId); } catch { }
                try { AsyncHandlerQueueController.Instance.RemoveQueue(uniqueSyncIde.UniqueId); } catch { }
                _Executing = false;
                syncLog?.Info("Async handlers cancelled");
                return;
            }
            catch (Exception)
            {
                // Gets the same cleanup as cancellation, but the original exception is rethrown.
                try { AsyncHandlerQueueController.Instance.StopQueue(uniqueSyncIde.UniqueId); } catch { }
                try { AsyncHandlerQueueController.Instance.RemoveQueue(uniqueSyncIde.UniqueId); } catch { }
                _Executing = false;
                throw;
            }
            _Executing = false;
            syncLog?.Info("All handlers executed...");
        }

        private async Task ExecuteHandlersParallel()
        {
            // Hands the whole handler queue and the token to the controller under this job's id;
            // the queue must exist before StartQueue and AddAction.
            AsyncHandlerQueueController.Instance.CreateQueueForSync(uniqueSyncIde.UniqueId, SyncHandlers, _CancellationToken);
            AsyncHandlerQueueController.Instance.StartQueue(uniqueSyncIde.UniqueId);
            SyncHandlersActions.ForEach(a => AsyncHandlerQueueController.Instance.AddAction(uniqueSyncIde.UniqueId, a));
            await Task.Run(() =>
            {
                // Polls every 500 ms. Both the delay and the wait observe the token, so
                // cancellation ends the poll with an exception instead of a normal exit.
                while (!AsyncHandlerQueueController.Instance.ExecutionStopped(uniqueSyncIde.UniqueId))
                {
                    Task.Delay(500, _CancellationToken).Wait(_CancellationToken);
                }
            }, _CancellationToken);
            // On the normal path the queue is removed here, and ClearAllHandlers finishes the
            // progress session.
            AsyncHandlerQueueController.Instance.StopQueue(uniqueSyncIde.UniqueId);
            AsyncHandlerQueueController.Instance.RemoveQueue(uniqueSyncIde.UniqueId);
            ClearAllHandlers();
            syncLog?.Debug("All tasks finished");
            _Executing = false;
        }

        public void SetToken(CancellationToken token)
        {
            this._CancellationToken = token;
        }

        public void ThrowWhenCancelled()
        {
            _CancellationToken.ThrowIfCancellationRequested();
        }
    }
}
