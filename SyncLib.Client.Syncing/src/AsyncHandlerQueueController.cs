/*
 * Routes sync actions either to one shared transient queue or to a per-sync AsyncHandlerQueue
 * looked up by sync id, depending on Mode, which starts as Dedicated. In Dedicated mode a caller
 * creates a queue with CreateQueueForSync, then adds actions, starts it, polls its state and
 * finally removes it; adding to or querying an unknown id throws, while starting or stopping one
 * does nothing. A single process-wide instance is reached through Instance, and its
 * MaxConcurrentActions also sets how many workers each queue starts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SyncLib.Client.Syncing
{
    public class AsyncHandlerQueueController
    {
        public enum ExecutionMode
        {
            Transient,
            Dedicated
        }

        public ExecutionMode Mode { get; private set; } = ExecutionMode.Dedicated;
        /// <summary>
        /// Read by AsyncHandlerQueue.Start when it creates workers, so a change only affects queues
        /// whose workers are created afterwards.
        /// </summary>
        public int MaxConcurrentActions { get; set; } = 10;

        /// <summary>
        /// Built eagerly even in Dedicated mode, with no handlers and a default token, so only Stop
        /// or Clear can cancel it.
        /// </summary>
        AsyncHandlerQueue _TransientQueue = new AsyncHandlerQueue(new Queue<ISyncHandler>(), default);
        /// <summary>
        /// Holds one queue per sync id; ConcurrentDictionary lets different threads add, look up
        /// and remove entries.
        /// </summary>
        ConcurrentDictionary<Guid, AsyncHandlerQueue> _DedicatedQueues = new ConcurrentDictionary<Guid, AsyncHandlerQueue>();



        private static object _syncRoot = new object();
        private static AsyncHandlerQueueController _Instance = null;

        public static AsyncHandlerQueueController Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner one keeps two racing first callers from creating two instances.
                if (_Instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_Instance == null)
                            _Instance = new AsyncHandlerQueueController();
                    }
                }

                return _Instance;
            }
        }

        private AsyncHandlerQueueController()
        {
        }

        private void SetExecutionMode(ExecutionMode mode)
        {
            Mode = mode;
        }

        public void CreateQueueForSync(Guid syncId, Queue<ISyncHandler> handlers, System.Threading.CancellationToken cst)
        {
            if (Mode == ExecutionMode.Transient)
            {
                throw new InvalidOperationException("Cant create a sync queue in transient mode");
            }
            // A second call with an id that already has a queue is ignored, so the first handlers
            // and token stay in effect; TryAdd also ignores a concurrent insert of the same id.
            if (_DedicatedQueues.ContainsKey(syncId) == false)
            {
                _DedicatedQueues.TryAdd(syncId, new AsyncHandlerQueue(handlers, cst));
            }
        }



        public void AddAction(Guid syncId, ISyncHandleAction action)
        {
            // In Transient mode syncId is not used and every action goes to the shared queue.
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        _TransientQueue.AddAction(action);
                    }
                    break;
                case ExecutionMode.Dedicated:
                    {
                        // An unknown id throws InvalidOperationException; if the queue is removed
                        // between ContainsKey and TryGetValue, the action is dropped without
                        // notice.
                        if (_DedicatedQueues.ContainsKey(syncId))
                        {
                            if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                            {
                                queue.AddAction(action);
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Dedicated queue does not exist");
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Same routing as the two-argument overload, but the caller travels with the action so the
        /// worker runs Execute(caller).
        /// </summary>
        public void AddAction(Guid syncId, ISyncHandleAction action, ISyncHandleAction caller)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        _TransientQueue.AddAction(action,caller);
                    }
                    break;
                case ExecutionMode.Dedicated:
                    {
                        if (_DedicatedQueues.ContainsKey(syncId))
                        {
                            if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                            {
                                queue.AddAction(action,caller);
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Dedicated queue does not exist");
                        }
                    }
                    break;
            }
        }

        public void StartQueue(Guid syncId)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        _TransientQueue.Start();
                        break;
                    }
                case ExecutionMode.Dedicated:
                    {
                        // An unknown id is ignored here, unlike AddAction and the state queries,
                        // which throw.
                        if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                        {
                            queue.Start();
                        }
                        break;
                    }
            }
        }

        public void StopQueue(Guid syncId)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        _TransientQueue.Stop();
                        break;
                    }
                case ExecutionMode.Dedicated:
                    {
                        if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                        {
                            queue.Stop();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Reports cancellation of the queue's own source or of the token it was created with;
        /// completion alone does not make this true.
        /// </summary>
        public bool IsCancelled(Guid syncId)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        return _TransientQueue.IsCancelled;
                    }
                case ExecutionMode.Dedicated:
                    {
                        if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                        {
                            return queue.IsCancelled;
                        }
                        else
                        {
                            throw new InvalidOperationException("Dedicated queue does not exist");
                        }
                    }
                // Reached only for a Mode value outside the two enum members.
                default:
                    throw new InvalidOperationException("No suitable ExecutionMode mode selected");
            }
        }

        /// <summary>
        /// Unlike IsCancelled this is also true once every handler has run, and reading it cancels
        /// the queue's wake-up source.
        /// </summary>
        public bool ExecutionStopped(Guid syncId)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        return _TransientQueue.ExecutionStopped;
                    }
                case ExecutionMode.Dedicated:
                    {
                        if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                        {
                            return queue.ExecutionStopped;
                        }
                        else
                        {
                            throw new InvalidOperationException("Dedicated queue does not exist");
                        }
                    }
                default:
                    throw new InvalidOperationException("No suitable ExecutionMode mode selected");
            }
        }

        public bool Completed(Guid syncId)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        return _TransientQueue.HasCompleted;
                    }
                case ExecutionMode.Dedicated:
                    {
                        if (_DedicatedQueues.TryGetValue(syncId, out var queue))
                        {
                            return queue.HasCompleted;
                        }
                        else
                        {
                            throw new InvalidOperationException("Dedicated queue does not exist");
                        }
                    }
                    default:
                        throw new InvalidOperationException("No suitable ExecutionMode mode selected");
            }
        }

        /// <summary>
        /// Stop waits up to 10 seconds for workers and Clear then discards queued actions; the
        /// transient queue is replaced by a fresh empty one, while a dedicated queue is removed
        /// from the map. An unknown dedicated id does nothing.
        /// </summary>
        public void RemoveQueue(Guid syncId)
        {
            switch (Mode)
            {
                case ExecutionMode.Transient:
                    {
                        _TransientQueue.Stop();
                        _TransientQueue.Clear();
                        _TransientQueue = new AsyncHandlerQueue(new Queue<ISyncHandler>(), default);
                        break;
                    }
                case ExecutionMode.Dedicated:
                    {
                        if (_DedicatedQueues.ContainsKey(syncId))
                        {
                            _DedicatedQueues[syncId].Stop();
                            _DedicatedQueues[syncId].Clear();

                            // If the first removal fails but the key is still present, one more
                            // attempt is made; a failed retry is not reported.
                            if (_DedicatedQueues.TryRemove(syncId, out var _) == false)
                            {
                                if (_DedicatedQueues.ContainsKey(syncId))
                                {
                                    _DedicatedQueues.TryRemove(syncId, out var _ );
                                }
                            }
                        }
                        break;
                    }
            }
        }

    }
}
