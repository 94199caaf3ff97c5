/*
 * Declares the public indexer contract. It runs a full index, one path, several paths or a batch
 * of filesystem events, each as a bool-returning call and as a Task<bool> variant. It also exposes
 * status, invalidation, loading and the workspace name, inherits cancellation and disposal, and
 * raises events when indexing starts, completes or hits an error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IO.filesystem.Watcher;
using IO.Path;
using DaldeNor;
using SyncLib.DB.Indexing;
using SyncLib.Index;

namespace SyncLib.Indexing
{
    public interface IIndexer : ICancellableByToken, ICancellable, IDisposable
    {
        bool Index();

        bool IndexPath(IPath path);

        bool IndexPaths(IEnumerable<IPath> paths);

        bool IndexFilesystemEvents(IEnumerable<IFilesystemEvent> replicaEvents);

        string WorkspaceName { get; }
        bool IsUpdating { get; }

        bool IsIndexed();
        IndexStatus GetIndexStatus();
        bool SetIndexStatus(IndexStatus pIndexStatus);
        Task<bool> IndexAsync();
        Task<bool> IndexPathAsync(IPath path);
        Task<bool> IndexPathsAsync(IEnumerable<IPath> paths);
        Task<bool> IndexFilesystemEventsAsync(IEnumerable<IFilesystemEvent> events);
        (bool preffered, IndexType indexType) GetPreferedIndexMethod();
        bool InvalidateIndex();
        bool Load();

        event EventHandler IndexingStarted;
        event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;
        event EventHandler<IndexerErrorEventArgs> IndexError;
    }
}
