using SyncLib.Event;
using System.Collections.Generic;
using System.Linq;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Process-wide hub that routes per-file transfer progress to the sync handler registered for
    /// that path, then refreshes the handler's ETA session.
    /// </summary>
    public class SyncProgressDelegator
    {
        /// <summary>
        /// object for locking
        /// </summary>
        private static readonly object _syncroot = new object();
        /// <summary>
        /// singleton instance
        /// </summary>
        private static SyncProgressDelegator _instance = null;

        /// <summary>
        /// map of subscribers for receiving progress datas [key = handler id, value = handler]
        /// </summary>
        private readonly Dictionary<global::System.Guid, ISyncDataHandler> _RegisteredHandlers = new Dictionary<global::System.Guid, ISyncDataHandler>();
        /// <summary>
        /// map of subscribers for receiving progress datas [key = file path, value = handler]
        /// </summary>
        private readonly Dictionary<string, ISyncDataHandler> _FileListeners = new Dictionary<string, ISyncDataHandler>();

        private SyncProgressDelegator()
        { }

        public static SyncProgressDelegator Instance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the instance exists, the
                // inner test stops two threads that both saw null from each creating one.
                if (_instance == null)
                {
                    lock (_syncroot)
                    {
                        if (_instance == null)
                            _instance = new SyncProgressDelegator();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// register subscriber
        /// </summary>
        /// <param name="subscriber">the subscriber</param>
        public void Subscribe(ISyncDataHandler subscriber)
        {
            lock (_syncroot)
            {
                // Re-subscribing replaces any earlier entry with the same id or the same path, so
                // Add below never throws on a duplicate key and the newest handler for a path
                // wins.
                if (_RegisteredHandlers.ContainsKey(subscriber.UniqueId))
                    _RegisteredHandlers.Remove(subscriber.UniqueId);
                if (_FileListeners.ContainsKey(subscriber.CompareEvent.Event.Path))
                    _FileListeners.Remove(subscriber.CompareEvent.Event.Path);
                this._RegisteredHandlers.Add(subscriber.UniqueId, subscriber);
                this._FileListeners.Add(subscriber.CompareEvent.Event.Path, subscriber);
            }
        }

        /// <summary>
        /// unregister subscriber
        /// </summary>
        /// <param name="subscriber">the subscriber</param>
        public void Unsubscribe(ISyncDataHandler subscriber)
        {
            lock (_syncroot)
            {
                if (_RegisteredHandlers.ContainsKey(subscriber.UniqueId))
                {
                    _RegisteredHandlers.Remove(subscriber.UniqueId);
                    // Removes the path entry even if another handler has since taken that path
                    // over.
                    _FileListeners.Remove(subscriber.CompareEvent.Event.Path);
                }
            }
        }

        /// <summary>
        /// Added from its caller (065 NewSyncJob, when a sync of the workspace ends): drops the handlers still
        /// registered for that workspace.
        /// </summary>
        public void Cleanup(string workspaceName)
        {
            lock (_syncroot)
            {
                foreach (var handler in _RegisteredHandlers.Values.Where(h => h.LocalReplica?.WorkspaceName == workspaceName).ToList())
                {
                    _RegisteredHandlers.Remove(handler.UniqueId);
                    _FileListeners.Remove(handler.CompareEvent.Event.Path);
                }
            }
        }

        /// <summary>
        /// sends progression of transfer to one handler
        /// </summary>
        /// <param name="direction">sync direction</param>
        /// <param name="filePath">the currently transfered file</param>
        /// <param name="processedData">the amount of processed bytes</param>
        public void SendProgressToHandler(SyncDataDirection direction, string filePath, long processedData)
        {
            // Looks up the handler under _syncroot so Subscribe or Unsubscribe on another thread
            // cannot change the map during the read; the handler is called outside the lock.
            ISyncDataHandler handler;
            lock (_syncroot)
            {
                if (!_FileListeners.TryGetValue(filePath, out handler)) return;
            }
            if (handler != null)
            {
                if (handler is IUploadDataHandler)
                    handler.OnSyncDataProcessed(direction, processedData);
                if (handler is IDownloadDataHandler)
                    handler.OnSyncDataProcessed(direction, processedData);

                // Assumes a session exists for the handler's SyncId; the result is used without a
                // null check.
                EtaAndProgressManager.Instance.GetSessionByGuid(handler.SyncId).UpdateHandler(handler);
            }
        }
    }
}
