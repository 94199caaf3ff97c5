using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using SyncLib.IO;

namespace SyncLib.Utilities
{

    /// <summary>
    /// Instantiates IAsyncFileWriter instances that will manage writing operations on files.
    /// </summary>
    public class AsyncFileWriterFactory
    {

        private AsyncFileWriterFactory() { }

        private static readonly object _SyncRoot = new object();
        private static AsyncFileWriterFactory _Instance = null;

        /// <summary>
        /// Gets the singleton instance of the AsyncFileWriterFactory instance.
        /// </summary>
        public static AsyncFileWriterFactory Instance
        {
            get
            {
                // Double-checked lock: the outer test avoids taking the lock once the instance
                // exists, and the inner one stops two threads from both creating it.
                if (_Instance == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new AsyncFileWriterFactory();
                        }
                    }
                }

                return _Instance;
            }
        }

        private ConcurrentDictionary<string, IAsyncReplicaFileWriter> _ReplicaWriters = new ConcurrentDictionary<string, IAsyncReplicaFileWriter>();

        private ConcurrentDictionary<string, IAsyncStreamFileWriter> _StreamWriters = new ConcurrentDictionary<string, IAsyncStreamFileWriter>();

        /// <summary>
        /// Gets a new AsyncFileWriter instance (if one does not exists) to manage writing a file.
        /// </summary>
        /// <param name="pPath">The file path to write to.</param>
        /// <param name="pCancellationTokens">The cancellation token list that can cancel the writing operation.</param>
        /// <returns>A reference to an AsyncFileWriter instance that will manage the file's writing operations.</returns>
        public IAsyncReplicaFileWriter GetReplicaWriterInstance(string pPath, IFileNode pNode, System.Collections.Generic.List<CancellationToken> pCancellationTokens)
        {
            // Same lookup rule as the stream writer: one live writer per path, replaced once it is
            // disposed.
            if (!_ReplicaWriters.ContainsKey(pPath))
            {
                _ReplicaWriters.TryAdd(pPath, new AsyncReplicaFileWriter(pPath, pNode, pCancellationTokens));
            }

            IAsyncReplicaFileWriter result = _ReplicaWriters[pPath];

            if (result.Disposed)
            {
                IAsyncReplicaFileWriter o;
                _ReplicaWriters.TryRemove(pPath, out o);

                result = new AsyncReplicaFileWriter(pPath, pNode, pCancellationTokens);
                _ReplicaWriters.TryAdd(pPath, result);
            }

            // Detach first so the handlers never run twice for one event on a reused writer.
            result.WriteCompleted -= OnWriteComplete;
            result.WriteFailed -= OnWriteFailed;
            result.WriteCancelled -= OnWriteCancelled;

            result.WriteCompleted += OnWriteComplete;
            result.WriteFailed += OnWriteFailed;
            result.WriteCancelled += OnWriteCancelled;

            return result;
        }

        /// <summary>
        /// Gets a new AsyncFileWriter instance (if one does not exists) to manage writing a file.
        /// </summary>
        /// <param name="pPath">The file path to write to.</param>
        /// <param name="pCancellationTokens">The cancellation token list that can cancel the writing operation.</param>
        /// <returns>A reference to an AsyncFileWriter instance that will manage the file's writing operations.</returns>
        public IAsyncStreamFileWriter GetStreamWriterInstance(string pPath, IFileNode pNode, System.Collections.Generic.List<CancellationToken> pCancellationTokens, Stream pStream)
        {
            // Reuses the writer already registered for this path when there is one; the check and
            // the add are separate steps, so a concurrent caller can win the add and both then
            // read the stored instance.
            if (!_StreamWriters.ContainsKey(pPath))
            {
                _StreamWriters.TryAdd(pPath, new AsyncStreamFileWriter(pPath, pNode, pCancellationTokens, pStream));
            }

            IAsyncStreamFileWriter result = _StreamWriters[pPath];

            // A writer that was disposed but is still registered is replaced, so a caller never
            // gets a disposed instance back.
            if (result.Disposed)
            {
                IAsyncStreamFileWriter o;
                _StreamWriters.TryRemove(pPath, out o);

                result = new AsyncStreamFileWriter(pPath, pNode, pCancellationTokens, pStream);
                _StreamWriters.TryAdd(pPath, result);
            }

            // Handlers are removed before being added so that repeated calls for the same path
            // attach each handler only once.
            result.WriteCompleted -= OnWriteComplete;
            result.WriteFailed -= OnWriteFailed;
            result.WriteCancelled -= OnWriteCancelled;

            result.WriteCompleted += OnWriteComplete;
            result.WriteFailed += OnWriteFailed;
            result.WriteCancelled += OnWriteCancelled;

            return result;
        }

        /// <summary>
        /// Runs on the writer's background task; it unregisters the path so the next request for it
        /// builds a new writer, and detaches the handlers.
        /// </summary>
        private void OnWriteComplete(object sender, AsyncWriteSucceedEventArgs e)
        {
            IAsyncFileWriter instance = sender as IAsyncFileWriter;

            IAsyncReplicaFileWriter writer;
            // Only the replica map is cleared here, so stream writers stay registered until they
            // report Disposed.
            _ReplicaWriters.TryRemove(e.Path, out writer);

            instance.WriteCompleted -= OnWriteComplete;
            instance.WriteFailed -= OnWriteFailed;
            instance.WriteCancelled -= OnWriteCancelled;
        }

        private void OnWriteFailed(object sender, AsyncWriteFailedEventArgs e)
        {
            IAsyncFileWriter instance = sender as IAsyncFileWriter;

            IAsyncReplicaFileWriter writer;
            _ReplicaWriters.TryRemove(e.Path, out writer);

            instance.WriteCompleted -= OnWriteComplete;
            instance.WriteFailed -= OnWriteFailed;
            instance.WriteCancelled -= OnWriteCancelled;
        }

        private void OnWriteCancelled(object sender, AsyncCancelledEventArgs e)
        {
            IAsyncFileWriter instance = sender as IAsyncFileWriter;

            IAsyncReplicaFileWriter writer;
            _ReplicaWriters.TryRemove(e.Path, out writer);

            instance.WriteCompleted -= OnWriteComplete;
            instance.WriteFailed -= OnWriteFailed;
            instance.WriteCancelled -= OnWriteCancelled;
        }

    }

}
