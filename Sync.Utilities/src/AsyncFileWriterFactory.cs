/*
 * Hands out one writer per file path, creating replica or stream writers on demand and keeping
 * them in two static maps shared by every factory instance. A cached writer is reused until it is
 * disposed, and then a fresh one replaces it. Each returned writer gets OnClosed attached. When
 * the writer raises Closed, that handler removes its path from the matching map and detaches
 * itself.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IO;

namespace Sync.Utilities
{
    public class AsyncFileWriterFactory : IAsyncFileWriterFactory
    {
        private static readonly ConcurrentDictionary<string, IAsyncReplicaFileWriter> _ReplicaWriters = new ConcurrentDictionary<string, IAsyncReplicaFileWriter>();
        protected static readonly ConcurrentDictionary<string, IAsyncStreamFileWriter> _StreamWriters = new ConcurrentDictionary<string, IAsyncStreamFileWriter>();

        public IAsyncReplicaFileWriter GetReplicaWriterInstance(string pWorkspaceName, string pPath, IFileNode pNode,
            List<CancellationToken> pCancellationTokens)
        {
            // When a writer is already cached for the path, the workspace, node and tokens passed
            // here are ignored. If another thread adds first, TryAdd returns false and the writer
            // that thread stored is the one read back below.
            if(!_ReplicaWriters.ContainsKey(pPath))
                _ReplicaWriters.TryAdd(pPath, GetReplicaWriter(pWorkspaceName, pPath, pNode, pCancellationTokens));

            IAsyncReplicaFileWriter writer = _ReplicaWriters[pPath];

            if(writer.Disposed)
            {
                _ReplicaWriters.TryRemove(pPath, out _);
                writer = GetReplicaWriter(pWorkspaceName, pPath, pNode, pCancellationTokens);
                _ReplicaWriters.TryAdd(pPath, writer);
            }

            // Removing before adding keeps the handler attached exactly once, even when the same
            // writer is handed out repeatedly.
            writer.Closed -= OnClosed;
            writer.Closed += OnClosed;

            return writer;
        }

        /// <summary>
        /// Overridable so a subclass can supply another writer type while keeping the per-path
        /// caching.
        /// </summary>
        protected virtual IAsyncReplicaFileWriter GetReplicaWriter(string pWorkspaceName, string pPath, IFileNode pNode,
            List<CancellationToken> pCancellationTokens)
        {
            return new AsyncReplicaFileWriter(pWorkspaceName, pPath, pNode, pCancellationTokens);
        }

        public IAsyncStreamFileWriter GetStreamWriterInstance(string pWorkspaceName, string pPath, IFileNode pNode,
            List<CancellationToken> pCancellationTokens, Stream pStream)
        {
            // Same caching as the replica path; when a writer is reused, the stream given here is
            // not passed to it.
            if(!_StreamWriters.ContainsKey(pPath))
                _StreamWriters.TryAdd(pPath, GetStreamWriter(pWorkspaceName, pPath, pNode, pCancellationTokens, pStream));

            IAsyncStreamFileWriter writer = _StreamWriters[pPath];

            if(writer.Disposed)
            {
                _StreamWriters.TryRemove(pPath, out _);
                writer = GetStreamWriter(pWorkspaceName, pPath, pNode, pCancellationTokens, pStream);
                _StreamWriters.TryAdd(pPath, writer);
            }

            writer.Closed -= OnClosed;
            writer.Closed += OnClosed;

            return writer;
        }

        protected virtual IAsyncStreamFileWriter GetStreamWriter(string pWorkspaceName, string pPath, IFileNode pNode,
            List<CancellationToken> pCancellationTokens, Stream pStream)
        {
            return new AsyncStreamFileWriter(pWorkspaceName, pPath, pNode, pCancellationTokens, pStream);
        }

        protected void OnClosed(object sender, AsyncWriteEventArgs e)
        {
            HandleFinishedWriter(sender as IAsyncFileWriter, e.Path);
        }

        private void HandleFinishedWriter(IAsyncFileWriter writer, string path)
        {
            // The map is chosen by the writer's type, and the entry is removed by path alone.
            if(writer is IAsyncReplicaFileWriter)
                _ReplicaWriters.TryRemove(path, out _);
            else
                _StreamWriters.TryRemove(path, out _);

            writer.Closed -= OnClosed;
        }
    }
}
