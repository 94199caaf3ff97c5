/*
 * Limits how many sync handle actions run at once through one process-wide instance. TrackAction
 * registers an action and hands back a block; once MaxParallelHandlers actions are already
 * tracked, the new block starts closed and its id joins a FIFO queue. UntrackAction opens the
 * oldest queued block before removing the finished action, so callers track, wait on the block,
 * run, then untrack. The dictionary and the queue are changed only under _trackLock.
 */
using System;
using System.Collections.Concurrent;
using SyncLib.Client.Syncing;

namespace SyncLib.Client.Syncing
{
    public class AsyncActionLocker
    {
        private static object _syncRoot = new object();
        private static AsyncActionLocker _instance = null;
        /// <summary>
        /// Lazily creates the single instance; the second null check inside the lock stops two
        /// threads that both saw null from each building one.
        /// </summary>
        public static AsyncActionLocker Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new AsyncActionLocker();
                        }
                    }
                }
                return _instance;
            }
        }

        public int MaxParallelHandlers { get; private set; } = 10;

        private ConcurrentDictionary<Guid, AsyncActionLockerBlock> _trackedActions
            = new ConcurrentDictionary<Guid, AsyncActionLockerBlock>();
        private ConcurrentQueue<Guid> _waitingActions = new ConcurrentQueue<Guid>();
        private readonly object _trackLock = new object();

        private AsyncActionLocker()
        {
        }

        public AsyncActionLockerBlock TrackAction(ISyncHandleAction action)
        {
            // A repeated UniqueId is rejected before any state changes.
            if (_trackedActions.ContainsKey(action.UniqueId))
            {
                throw new ArgumentException("handler " + action.Handler.CompareEvent.Event.EventType + ":" + action.Handler.CompareEvent.Event.SyncDirection + " path " + action.Handler.CompareEvent.Event.Path + " already tracked");
            }

            AsyncActionLockerBlock block;
            // Count, insert and enqueue run under one lock, shared with UntrackAction.
            lock (_trackLock)
            {
                // The count includes actions still waiting, not only running ones. Example: with
                // 10 actions already tracked, the 11th gets a closed block and its id is queued.
                var mustWatiForSlot = _trackedActions.Count >= MaxParallelHandlers;
                block = new AsyncActionLockerBlock(action.UniqueId, mustWatiForSlot);
                _trackedActions.TryAdd(action.UniqueId, block);

                if (mustWatiForSlot)
                {
                    _waitingActions.Enqueue(action.UniqueId);
                }
            }

            return block;
        }

        public void UntrackAction(ISyncHandleAction action)
        {
            if (!_trackedActions.ContainsKey(action.UniqueId))
            {
                throw new ArgumentException("handler  " + action.Handler.CompareEvent.Event.EventType + ":" + action.Handler.CompareEvent.Event.SyncDirection + " path " + action.Handler.CompareEvent.Event.Path + " is not tracked");
            }
            lock (_trackLock)
            {
                // Opens the oldest waiting block first, in FIFO order, so one queued action takes
                // the slot this action frees.
                if (_waitingActions.Count > 0)
                {
                    Guid guid;
                    if (_waitingActions.TryDequeue(out guid))
                    {
                        _trackedActions[guid].LiftWait();
                    }
                }
                _trackedActions.TryRemove(action.UniqueId, out AsyncActionLockerBlock block);
            }
        }
    }
}
