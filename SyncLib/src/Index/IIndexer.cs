/*
 * Describes an indexer that can be cancelled by token and that indexes a workspace in whole, by
 * path or from replica events, each in a blocking and an async form. It reports progress through
 * start, completion and error events. It also takes add, update, rename and delete notices for
 * single file and directory nodes, and lets callers read, set or invalidate its index status.
 */
using IO;
using IO.Path;
using SyncLib.Cancellation;
using SyncLib.DB.Indexing;
using SyncLib.Event;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyncLib.Index
{
    public interface IIndexer :
        ICancellableByToken
    {
        /// <summary>
        /// IndexingStarted carries no data; IndexError passes IndexerErrorEventArgs, which hold a
        /// list of IndexData.
        /// </summary>
        event EventHandler IndexingStarted;
        event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;
        event EventHandler<IndexerErrorEventArgs> IndexError;
        string WorkspaceName { get; }
        bool IsUpdating { get; }

        bool IsIndexed();
        IndexStatus GetIndexStatus();
        bool SetIndexStatus(IndexStatus pIndexStatus);
        bool Index();
        Task<bool> IndexAsync();
        bool IndexPath(IPath path);
        Task<bool> IndexPathAsync(IPath path);
        bool IndexPaths(IEnumerable<IPath> paths);
        Task<bool> IndexPathsAsync(IEnumerable<IPath> paths);
        bool IndexReplicaEvents(IEnumerable<IReplicaEvent> events);
        Task<bool> IndexReplicEventsAsync(IEnumerable<IReplicaEvent> events);
        (bool valid, IndexType indexMethod) GetPreferedIndexMethod();

        bool AddFile(IFileNode fileNode);
        bool UpdateFile(IPath path, IFileNode fileNode);
        bool RenameFile(IPath oldPath, IPath newPath);
        bool DeleteFile(IPath path);
        bool AddDirectory(IDirectoryNode directoryNode);
        bool UpdatedDirectory(IPath path, IDirectoryNode directoryNode);
        bool RenamedDirectory(IPath oldPath, IPath newPath);
        bool DeletedDirectory(IPath path);
        bool InvalidateIndex();
        bool Load();
    }
}
