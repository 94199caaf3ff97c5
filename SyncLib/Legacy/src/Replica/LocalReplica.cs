/*
 * Provides the abstract base for a replica backed by the local file system, keeping the indexer,
 * archive, path filter, replica events and path factory it is built with and exposing them as
 * properties. Change batches enter through AddPathsToQueue, where they are filtered and placed on
 * a blocking queue. A low-priority background thread started by StartReadingQueue drains that
 * queue, merges pending batches, optimizes the paths and hands them to the indexer until the
 * replica is cancelled. Reindexing calls, full or per path, forward straight to the indexer, while
 * CalculateFileHash refreshes a node's hash and writes it back to the archive when it changed.
 * Derived classes supply sync, file transfer, logging and index-state operations, and Dispose
 * releases the indexer, archive and replica events.
 */
using AccessControl.Path;
using DornevioLibrsync.DornevioFile;
using SyncLib.Archive;
using SyncLib.Async;
using SyncLib.Cancellation;
using SyncLib.Event;
using SyncLib.Events;
using SyncLib.Filter;
using SyncLib.Index;
using SyncLib.Utilities;
using DB.Data.Connection;
using Logging;
using Messaging;
using Messaging.Enum;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Utilities;
using System.Collections.Concurrent;
using FileMode = Messaging.Enum.FileMode;
using Mutex = System.Threading.Mutex;
using SyncLib.Problems;
using IO;
using SyncLib.DB.Indexing;
using IPath = IO.Path.IPath;
using IPathFactory = IO.Path.IPathFactory;
using IPathFilter = SyncLib.Filter.IPathFilter;
using SyncLib.DB;
using SyncLib.DB.Communication.Messages;
using SynclibContainer = SyncLib.Utils.Ioc.SynclibContainer;
using SyncLib.Utils.Exceptions;
using SyncLib.Node;
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Replica
{
    /// <summary>
    /// Implements both the Replica base and ILocalReplica; subclasses must provide the abstract
    /// members below, and the indexing events are raised only through the protected Invoke helpers.
    /// </summary>
    public abstract class LocalReplica : Replica, ILocalReplica
    {
        #region Events and Invokation

        /// <summary>
        /// Indexing of the local replica has started.
        /// </summary>
        public event EventHandler IndexingStarted;

        /// <summary>
        /// Indexing of the local replica has completed.
        /// </summary>
        public event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;
        /// <summary>
        /// Indexing of the local replica has failed.
        /// </summary>
        public event EventHandler<IndexerErrorEventArgs> IndexError;

        /// <summary>
        /// Set once in the constructor from the injected changes object and read-only from outside.
        /// </summary>
        public IReplicaChanges ReplicaChanges { get; private set; }



        /// <summary>
        /// Method to handle the IndexingStarted event invocation.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected void InvokeIndexStarted(object sender, EventArgs e)
        {
            // The null check skips raising when nobody is subscribed; handlers receive whatever
            // sender the caller passes, not necessarily this replica.
            if (IndexingStarted != null)
            {
                IndexingStarted(sender, e);
            }
        }

        /// <summary>
        /// Method to handle the IndexingEnded event invocation.
        /// </summary>
        /// <param name="e">IndexerCompltedEventArgs.</param>
        protected void InvokeIndexCompleted(object sender, IndexerCompletedEventArgs e)
        {
            // Same pattern as InvokeIndexStarted: raise only when a handler exists, forwarding the
            // caller's sender and args unchanged.
            if (IndexingCompleted != null)
            {
                IndexingCompleted(sender, e);
            }
        }

        /// <summary>
        /// Method to handler the IndexingFailed event invocation.
        /// </summary>
        /// <param name="e">IndexerErrorEventArgs.</param>
        protected void InvokeIndexError(object sender, IndexerErrorEventArgs e)
        {
            // Same pattern again for the error event; with no subscribers the error is not
            // reported through this path.
            if (IndexError != null)
            {
                IndexError(sender, e);
            }
        }

        #endregion
        #region properties

        public Guid LocationId { get; protected set; }

        /// <summary>
        /// Not assigned in the constructor, which stores the injected filter in the pathfilter
        /// field instead; AddPathsToQueue filters only when this property has been set.
        /// </summary>
        public IPathFilter PathFilter { get; protected set; }

        /// <summary>
        /// Wraps the injected root node together with the file system; PathEventHandler reads
        /// Root.Root when building nodes for paths it finds on disk.
        /// </summary>
        public IDirectoryNode Root { get; private set; }

        public string TempDirectoryPath { get; protected set; }

        public IDbInfo DbInfo { get; protected set; }

        public IArchive Archive { get; protected set; }

        public IReplicaEvents ReplicaEvents { get; protected set; }

        public IIndexer Indexer { get; protected set; }

        public IPathFactory PathFactory { get; protected set; }

        public IPathPermissions Permissions { get; protected set; }

        #endregion
        #region abstract methods

        public abstract Tuple<bool, string> SyncRequest();

        public abstract void AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica);

        public abstract void UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica);

        public abstract void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delata);

        public abstract void LogSyncInfo(string info);

        public abstract void LogError(string info, Exception ex);

        public abstract List<string> GetAccounts();

        public abstract byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);

        public abstract void CreateParentsForNode(IPath pPath, bool skipNodeCreation = false);

        public abstract bool ResetIndex();

        public abstract bool IsIndexed();

        public abstract (bool, IndexType) GetPreferedIndexMethod();

        public abstract bool IndexReplicEvents(IEnumerable<IReplicaEvent> events);

        #endregion
        #region constructor

        /// <summary>
        /// Checked by Dispose so the managed resources are released only while it is false.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// The injected dependencies are kept both in these protected fields and in the matching
        /// public properties; Dispose nulls the Indexer property and the archive and replicaEvents
        /// fields, while the other copies keep their references.
        /// </summary>
        protected IIndexer indexer;
        protected IArchive archive;
        protected IFileSystem filesystem;
        protected IPathFilter pathfilter;
        protected IReplicaEvents replicaEvents;

        protected IFileSystemActions fileSystemActions;
        /// <summary>
        /// Each entry is one filtered batch of change events; readQueue takes batches from here and
        /// may merge several into a single indexing call.
        /// </summary>
        protected BlockingCollection<List<IReplicaEvent>> _queue = new BlockingCollection<List<IReplicaEvent>>();

        protected IFileSystemActionsNew fileSystemActionsNew;

        /// <summary>
        /// Static, so the lock in IndexFullArchive serializes full indexing across every
        /// LocalReplica instance in the process, not just per replica.
        /// </summary>
        private static readonly Mutex _mtxDetectChanges = new Mutex();
        /// <summary>
        /// Shared across all instances; readQueue increments it after taking a batch and decrements
        /// it in its finally block.
        /// </summary>
        protected static int _intQueueCounter = 0;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(LocalReplica));

        /// <summary>
        /// Root is built here from the injected root node and file system rather than passed in
        /// ready-made.
        /// </summary>
        public LocalReplica(IIndexer indexer, IArchive archive, IPathFilter pathfilter, ILocalRootNode rootNode,
            IPathFactory pathFactory, IPathPermissions permissions, IFileSystem filesystem, IReplicaEvents replicaEvents, IReplicaChanges replicaChanges,
            IFileSystemActionsNew fileSystemActionsNew)
        {
            this.indexer = indexer;
            this.archive = archive;
            this.pathfilter = pathfilter;
            this.filesystem = filesystem;
            Permissions = permissions;
            this.replicaEvents = replicaEvents;
            this.fileSystemActionsNew = fileSystemActionsNew;

            ReplicaChanges = replicaChanges;

            this.Archive = archive;
            ReplicaEvents = replicaEvents;
            Indexer = indexer;
            PathFactory = pathFactory;
            Root = new LocalDirectoryNode(rootNode, filesystem);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Batches that filtering leaves empty are dropped, so the queue thread is only woken for
        /// real work.
        /// </summary>
        public void AddPathsToQueue(List<IReplicaEvent> pChangedPaths)
        {
            if (PathFilter != null) pChangedPaths = PathFilter.Filter(pChangedPaths);

            if (pChangedPaths.Count > 0)
            {
                _queue.Add(pChangedPaths);
            }
        }

        /// <summary>
        /// The indexer is cancelled before the replica itself, each with a CancellationInfo naming
        /// Close as the reason.
        /// </summary>
        public void Close(bool pCancelIndexing)
        {
            LogSyncInfo($"Closing local replica: {WorkspaceName}");
            if (indexer != null) indexer.Cancel(new CancellationInfo(CALLER, "Close"));
            Cancel(new CancellationInfo(CALLER, "Close"));
        }

        /// <summary>
        /// Runs readQueue on a dedicated background thread at lowest priority, so it does not keep
        /// the process alive; each call starts one more consumer thread.
        /// </summary>
        protected void StartReadingQueue()
        {
            var queueThread = new System.Threading.Thread(readQueue)
            {
                Name = "Index QueueThread " + WorkspaceName,
                IsBackground = true,
                Priority = System.Threading.ThreadPriority.Lowest
            };

            queueThread.Start();
        }

        private void readQueue()
        {
            LogSyncInfo($"Started queue for workspace: {WorkspaceName}");
            while (!IsCancelled)
            {
                try
                {
                    // Blocks until a batch arrives or the token from GetToken is cancelled, which
                    // raises OperationCanceledException.
                    var changePaths = _queue.Take(GetToken());
                    _intQueueCounter++;

                    // Drains any batches that queued up meanwhile into the first list, so a burst
                    // of three batches of 2, 5 and 1 events becomes one list of 8 before
                    // optimization; these Take calls pass no token.
                    while (_queue.Count > 0)
                    {
                        changePaths.AddRange(_queue.Take());
                    }
                    // PathOptimizer may shrink the merged list, possibly to empty, so the count is
                    // checked again before indexing.
                    changePaths = PathOptimizer.optimizePaths(changePaths);
                    if (changePaths.Count > 0)
                    {
                        indexer.IndexReplicaEvents(changePaths);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation only logs and loops back; the while condition then ends the
                    // thread once IsCancelled is true.
                    LogSyncInfo($"Index Queue Canceled for vault: {WorkspaceName}");
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the loop moves on to the next batch, so one
                    // bad batch does not stop the queue thread; the failed batch is not retried.
                    LogError(ex.Message, ex);

                    continue;
                }
                finally { _intQueueCounter--; }
            }
        }

        public override void ClearEvents()
        {
            this.replicaEvents.Clear();
        }

        /// <summary>
        /// Holding the static lock allows only one synchronous full index at a time across
        /// instances; the async variant below does not take it.
        /// </summary>
        public override void IndexFullArchive()
        {
            lock (_mtxDetectChanges)
            {
                indexer.Index();
            }
        }

        public override async System.Threading.Tasks.Task IndexFullArchiveAsync()
        {
            await indexer.IndexAsync();
        }

        public override void ReindexPath(IPath pPath)
        {
            indexer.IndexPath(pPath);
        }

        public override async System.Threading.Tasks.Task ReindexPathAsync(IPath pPath)
        {
            await indexer.IndexPathAsync(pPath);
        }

        public override void ReindexPaths(List<IPath> pPaths)
        {
            indexer.IndexPaths(pPaths);
        }

        public override async System.Threading.Tasks.Task ReindexPathsAsync(List<IPath> pPaths)
        {
            await indexer.IndexPathsAsync(pPaths);
        }

        /// <summary>
        /// Virtual so derived replicas can restrict access; the base allows every path and access
        /// type.
        /// </summary>
        public virtual PermissionResult HasAccess(IPath pPath, AccessType pAccessType)
        {
            return PermissionResult.Allowed;
        }

        public virtual PermissionResult HasAnyAccess(AccessType pAccessType)
        {
            return PermissionResult.Allowed;
        }

        /// <summary>
        /// Looks the node up in the archive, recomputes its hash through fileSystemActions and
        /// persists it only when the hash was reported as updated. A failed archive update is
        /// logged, but the node with its new hash is still returned. A path missing from the
        /// archive raises SyncException with PathNoLongerExists.
        /// </summary>
        public override IFileNode CalculateFileHash(IPath pPath)
        {
            if (this.archive.TryGetFileNode(pPath, out IFileNode node))
            {
                node.Hash = fileSystemActions.CalculateFileHash(node, out bool hashWasUpdated);
                if (hashWasUpdated)
                {
                    try
                    {
                        this.archive.UpdateFile(pPath, node);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Updating node hash failed", ex);
                    }
                }
                return node;
            }
            else
            {
                throw new SyncException(ResponseCode.PathNoLongerExists, "");
            }
        }

        /// <summary>
        /// Empty hook that derived replicas can override.
        /// </summary>
        public virtual void SetSyncId(IIdentifiable uniqueId)
        {

        }

        #endregion

        /// <summary>
        /// These overloads take any enumerable and go straight to the indexer; the async one
        /// returns without waiting for the indexer's work to finish.
        /// </summary>
        public void ReindexPaths(IEnumerable<IPath> pPaths)
        {
            indexer.IndexPaths(pPaths);
        }

        public void ReindexPathsAsync(IEnumerable<IPath> pPaths)
        {
            indexer.IndexPathsAsync(pPaths);
        }

        /// <summary>
        /// Builds an IPath through the factory passed to the constructor.
        /// </summary>
        public IPath GetIPathFromRelativePath(string relatinvePath)
        {
            return PathFactory.CreateFromRelativePath(relatinvePath);
        }

        #region Dispose

        /// <summary>
        /// Managed dependencies are disposed and dropped only when disposing is true; the base
        /// class dispose runs in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (this.disposed)
            {
                return;
            }

            // If disposing equals true, dispose all managed
            // and unmanaged resources.
            if (disposing)
            {
                // Dispose managed resources.
                Indexer?.Dispose();
                archive?.Dispose();
                replicaEvents?.Dispose();

                Indexer = null;
                this.archive = null;
                this.replicaEvents = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
