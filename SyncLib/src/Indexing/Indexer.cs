/*
 * Coordinates indexing of one workspace by building three sub-indexers (whole root, single or
 * multiple paths, and filesystem events) that share one status object, one error component and one
 * database-access component. Every indexing request goes through a scheduler, whose job callbacks
 * are the sub-indexers' own methods. The public Index methods queue a job, block on the returned
 * wait handle, then read that job's result; the async variants run the same blocking calls on the
 * thread pool. Started, completed and error events from the components are re-raised as this
 * class's own events. The write and status methods hand their work to the write and database
 * components unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using DB.Data.Connection;
using IO;
using IO.Path;
using Ignores;
using Logging;
using Logging.Targets;
using DaldeNor;
using Sync.Node;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Archive;
using SyncLib.Client.DB;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Indexing;
using SyncLib.Index;

using IndexPath = SyncLib.Client.DB.IndexPath;
using IPath = IO.Path.IPath;

namespace SyncLib.Indexing
{
    /// <summary>
    ///     Scans a root specifies an index for changes.
    /// </summary>
    public class Indexer : CancellableByToken, IIndexer, IWritableIndex
    {

        /// <summary>
        /// The one status instance handed to all three sub-indexers and to the error component, so
        /// they all read and update the same status.
        /// </summary>
        internal IndexerStatusComponent indexerStatus = new IndexerStatusComponent();
        readonly ILog log = LogManager.GetClassLogger(typeof(Indexer));
        private readonly LogGroup logger;
        readonly IndexEventSaver archiveBatchSaver;

        private readonly IIndexInfo indexInfo;
        readonly IPathFactory pathfactory;
        protected IIndexscheduler indexScheduler;
        private readonly IClientReplicaChanges replicaChanges;
        readonly IFileSystemActionsNew filesystemActions;
        readonly IPathsToIndex pathsToIndex;
        /// <summary>
        /// The LogGroup for Scheduling and Indexing
        /// </summary>
        private readonly LogGroup indexAndSyncLog;
        public event EventHandler IndexingStarted;

        public event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;

        public event EventHandler<IndexerErrorEventArgs> IndexError;

        public static List<string> IndexingWorkspaces { get; protected set; } = new List<string>();
        private readonly RootIndexer rootIndex;
        private readonly PathIndexer pathIndex;
        private readonly FilesystemIndexer fsIndex;
        readonly IIndexErrors indexErrors;
        /// <summary>
        /// Receives every IWritableIndex call made on this class; the public constructor builds it
        /// from the archive, and the internal one takes it as an argument.
        /// </summary>
        readonly IWritableIndex writeComponent;
        public string WorkspaceName { get; private set; }
        private readonly IIndexDatabaseAccess databaseAccess;
        private readonly ISqlLiteInfo clientDatabaseConnectionInfo;

        private bool disposed;

        /// <summary>
        /// The steps run in a fixed order: components are created first, then the sub-indexers that
        /// need them, then the event subscriptions, then index info is loaded (which uses
        /// indexErrors and databaseAccess), and the scheduler is created last because it is handed
        /// the sub-indexers' methods.
        /// </summary>
        public Indexer(LogGroup logger, IRootNode root, IClientArchive archive, string workspaceName, IIndexInfo indexInfo, IIgnoreFilter ignoreFilter
            , IPathFactory pathfactory, IPathsToIndex pathsToIndex, IClientReplicaChanges replicaChanges, ISqlLiteInfo databaseConnectionInfo, IFileSystemActionsNew filesystemActions)
        {
            this.clientDatabaseConnectionInfo = databaseConnectionInfo;
            this.logger = logger;
            this.indexInfo = indexInfo;
            this.pathfactory = pathfactory;
            this.WorkspaceName = workspaceName;
            this.replicaChanges = replicaChanges;
            this.filesystemActions = filesystemActions;
            this.pathfactory = pathfactory;
            this.pathsToIndex = pathsToIndex;

            // Fields are assigned before this check, but it still runs before logger is first
            // used, in GetSubGroup below.
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            //For now we log Indexing and Synclog on a speparate group
            this.archiveBatchSaver = new IndexEventSaver(archive, batchSize: 2500);
            // This sub-group writes to both the sync log and the index log of the workspace and is
            // given to all sub-indexers; the scheduler gets a separate sub-group that targets only
            // the sync log.
            indexAndSyncLog = logger.GetSubGroup(LogTargets.SyncLog(workspaceName), LogTargets.IndexLog(workspaceName));

            this.indexErrors = new IndexErrorsComponent(indexInfo, this.indexerStatus);
            this.writeComponent = new WritableIndexComponent(archive);
            this.databaseAccess = new IndexDatabaseAccessComponent(this.WorkspaceName, archive, this.clientDatabaseConnectionInfo);
            //Now the components can be initialized

            this.rootIndex = new RootIndexer(root, this.WorkspaceName, indexInfo, this.indexAndSyncLog, ignoreFilter, archive, this.indexerStatus, indexErrors, pathfactory, databaseAccess, filesystemActions);
            this.pathIndex = new PathIndexer(this.WorkspaceName, indexInfo, this.indexAndSyncLog, ignoreFilter, archive, this.indexerStatus, indexErrors, pathfactory, databaseAccess, filesystemActions);
            this.fsIndex = new FilesystemIndexer(this.WorkspaceName, this.indexAndSyncLog, archive, this.indexerStatus, indexErrors, databaseAccess, replicaChanges, filesystemActions);
            // Each sub-indexer's events are forwarded through the handlers below; Dispose removes
            // these same subscriptions.
            this.rootIndex.IndexingStarted += Index_IndexingStarted;
            this.rootIndex.IndexingCompleted += Index_IndexingCompleted;
            this.pathIndex.IndexingStarted += Index_IndexingStarted;
            this.pathIndex.IndexingCompleted += Index_IndexingCompleted;
            this.fsIndex.IndexingStarted += Index_IndexingStarted;
            this.fsIndex.IndexingCompleted += Index_IndexingCompleted;
            this.indexErrors.IndexError += Index_IndexError;

            InitializeIndexInfo();
            InitializeIndexScheduler();
        }

        /// <summary>
        /// Takes the error, write and database components as arguments instead of building them
        /// from the archive; a null indexErrors throws NullReferenceException when its IndexError
        /// event is subscribed below.
        /// </summary>
        internal Indexer(LogGroup logger, IRootNode root, IClientArchive archive, string workspaceName, IIndexInfo indexInfo, IIgnoreFilter ignoreFilter
            , IPathFactory pathfactory, IPathsToIndex pathsToIndex, IClientReplicaChanges replicaChanges, ISqlLiteInfo databaseConnectionInfo, IFileSystemActionsNew filesystemActions
            , IIndexErrors indexErrors, IWritableIndex writeComponent, IIndexDatabaseAccess databaseAccess)
        {
            this.clientDatabaseConnectionInfo = databaseConnectionInfo;
            this.logger = logger;
            this.indexInfo = indexInfo;
            this.pathfactory = pathfactory;
            this.WorkspaceName = workspaceName;
            this.replicaChanges = replicaChanges;
            this.filesystemActions = filesystemActions;
            this.pathfactory = pathfactory;
            this.pathsToIndex = pathsToIndex;

            if (logger == null) throw new ArgumentNullException(nameof(logger));
            //For now we log Indexing and Synclog on a speparate group
            this.archiveBatchSaver = new IndexEventSaver(archive, batchSize: 2500);
            indexAndSyncLog = logger.GetSubGroup(LogTargets.SyncLog(workspaceName), LogTargets.IndexLog(workspaceName));
            
            this.indexErrors = indexErrors;
            this.writeComponent = writeComponent;
            this.databaseAccess = databaseAccess;
            //Now the components can be initialized

            this.rootIndex = new RootIndexer(root, this.WorkspaceName, indexInfo, this.indexAndSyncLog, ignoreFilter, archive, this.indexerStatus, indexErrors, pathfactory, databaseAccess, filesystemActions);
            this.pathIndex = new PathIndexer(this.WorkspaceName, indexInfo, this.indexAndSyncLog, ignoreFilter, archive, this.indexerStatus, indexErrors, pathfactory, databaseAccess, filesystemActions);
            this.fsIndex = new FilesystemIndexer(this.WorkspaceName, this.indexAndSyncLog, archive, this.indexerStatus, indexErrors, databaseAccess, replicaChanges, filesystemActions);
            this.rootIndex.IndexingStarted += Index_IndexingStarted;
            this.rootIndex.IndexingCompleted += Index_IndexingCompleted;
            this.pathIndex.IndexingStarted += Index_IndexingStarted;
            this.pathIndex.IndexingCompleted += Index_IndexingCompleted;
            this.fsIndex.IndexingStarted += Index_IndexingStarted;
            this.fsIndex.IndexingCompleted += Index_IndexingCompleted;
            this.indexErrors.IndexError += Index_IndexError;

            InitializeIndexInfo();
            InitializeIndexScheduler();
        }




        /// <summary>
        /// Does nothing when indexInfo is null or already loaded. Otherwise it loads the cache,
        /// calls UpdateAllSolutions with Overwrite and Unset, and runs the error check.
        /// </summary>
        private void InitializeIndexInfo()
        {
            // Initialize index info, if not already.
            if (indexInfo != null && !indexInfo.Loaded)
            {
                indexInfo.LoadIntoCache();
                indexInfo.UpdateAllSolutions(IndexSolution.Overwrite, IndexSolution.Unset);


                // A failed error check stores Incomplete as the index status, which
                // GetPreferedIndexMethod later reads to choose between a slow and a fast index.
                if (!indexErrors.CheckNoIndexErrors())
                {
                    this.indexAndSyncLog.Error("InitializeIndexInfo->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");
                    SetIndexStatus(IndexStatus.Incomplete);
                }
            }
        }

        /// <summary>
        /// Each handler re-raises with the sender it received, so subscribers can tell which
        /// sub-indexer raised the event; with no subscribers the null-conditional call does
        /// nothing.
        /// </summary>
        private void Index_IndexError(object sender, IndexerErrorEventArgs e)
        {
            IndexError?.Invoke(sender, e);
        }

        private void Index_IndexingCompleted(object sender, IndexerCompletedEventArgs e)
        {
            IndexingCompleted?.Invoke(sender, e);
        }

        private void Index_IndexingStarted(object sender, EventArgs e)
        {
            IndexingStarted?.Invoke(sender, e);
        }



        protected void InitializeIndexScheduler()
        {
            this.indexScheduler = this.CreateIndexScheduler();

            // These method groups are the callbacks the scheduler runs for full, single-path,
            // multi-path and event jobs.
            indexScheduler.SetFullIndexFunc(this.rootIndex.Index);
            indexScheduler.SetPathIndexFunct(this.pathIndex.IndexPath);
            indexScheduler.SetPathsIndexFunc(this.pathIndex.IndexPaths);
            indexScheduler.SetEventIndexFunc(this.fsIndex.IndexFilesystemEvents);

        }

        protected IIndexscheduler CreateIndexScheduler()
        {
            // The scheduler receives the token from GetToken, which ties its work to this object's
            // cancellation.
            return new SyncLib.Client.Indexing.ClientIndexscheduler(this.logger.GetSubGroup(LogTargets.SyncLog(WorkspaceName)), this.WorkspaceName, this.pathsToIndex, this.pathfactory, GetToken());
        }

        /// <summary>
        /// Any exception from reading or scheduling the stored paths is swallowed and reported only
        /// as false.
        /// </summary>
        public bool Load()
        {
            try
            {
                LoadSavedToIndexPaths();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void LoadSavedToIndexPaths()
        {
            // Despite its name, this variable holds the list of IndexPath entries returned by the
            // call, and each entry is scheduled according to its Action.
            var wasClosedProperly = pathsToIndex.ClearAllFileSystemEvents();
            SchedulePaths(wasClosedProperly);
        }

        /// <summary>
        /// Entries are scheduled in list order. A FullIndex entry schedules one full index and ends
        /// the loop, so for [PathIndex a, FullIndex, PathIndex b] only a and the full index are
        /// queued. Action values not covered by the switch are skipped, and after Dispose the null
        /// scheduler makes every call a no-op.
        /// </summary>
        private void SchedulePaths(List<IndexPath> paths)
        {
            foreach (var p in paths)
            {
                switch (p.Action)
                {
                    case IndexPathType.FullIndex:
                        indexScheduler?.ScheduleFullIndex();
                        return;
                    case IndexPathType.PathIndex:
                        indexScheduler?.SchedulePathIndex(this.pathfactory.CreateFromRelativePath(p.Path));
                        break;

                    case IndexPathType.EventIndex:
                        // The stored relative path is turned back into a path, and the
                        // rename-candidate flag is copied onto the rebuilt event.
                        var fsEvent = new IO.filesystem.Watcher.FilesystemEvent(pathfactory.CreateFromRelativePath(p.Path), p.EventType)
                        {
                            IsRenameCandidate = p.IsRenameCandidate
                        };
                        // Each stored event is scheduled as its own batch of one.
                        indexScheduler?.ScheduleEventIndex(new List<IO.filesystem.Watcher.IFilesystemEvent> { fsEvent });
                        break;
                }
            }
        }

        /// <summary>
        /// The file and directory write methods return whatever the write component returns.
        /// </summary>
        public bool AddFile(IFileNode fileNode)
        {
            return writeComponent.AddFile(fileNode);
        }

        public bool UpdateFile(IPath path, IFileNode fileNode)
        {
            return writeComponent.UpdateFile(path, fileNode);
        }

        public bool RenameFile(IPath oldPath, IPath newPath)
        {
            return writeComponent.RenameFile(oldPath, newPath);
        }


        public bool DeleteFile(IPath pPath)
        {
            return writeComponent.DeleteFile(pPath);
        }


        public bool AddDirectory(IDirectoryNode directoryNode)
        {
            return writeComponent.AddDirectory(directoryNode);
        }


        public bool UpdatedDirectory(IPath pPath, IDirectoryNode directoryNode)
        {
            return writeComponent.UpdatedDirectory(pPath, directoryNode);
        }


        public bool RenamedDirectory(IPath oldPath, IPath newPath)
        {
            return writeComponent.RenamedDirectory(oldPath, newPath);
        }


        public bool DeletedDirectory(IPath pPath)
        {
            return writeComponent.DeletedDirectory(pPath);
        }


        /// <summary>
        /// The status members pass through to the database-access component, which is shared with
        /// the sub-indexers.
        /// </summary>
        public bool IsUpdating => databaseAccess.IsUpdating;

        public bool IsIndexed()
        {
            return databaseAccess.IsIndexed();
        }

        public IndexStatus GetIndexStatus()
        {
            return databaseAccess.GetIndexStatus();
        }

        public bool SetIndexStatus(IndexStatus pIndexStatus)
        {
            return databaseAccess.SetIndexStatus(pIndexStatus);
        }

        public bool InvalidateIndex()
        {
            return databaseAccess.InvalidateIndex();
        }

        /// <summary>
        /// Returns (true, type) when an index should run, and (false, None) when the status is not
        /// Incomplete. With loaded info and an Incomplete status: no entries gives Slow, any Slow
        /// entry gives Slow, otherwise Fast. For example, three entries that are all Fast give
        /// (true, Fast). Info that is present but not loaded throws. Null info gives Slow when the
        /// status is Incomplete.
        /// </summary>
        public (bool preffered, IndexType indexType) GetPreferedIndexMethod()
        {
            if (indexInfo != null && indexInfo.Loaded)
            {
                //When the index is incomplete, we can determine whether a slow index or a fast index is preferred.
                if (GetIndexStatus() == IndexStatus.Incomplete)
                {
                    if (indexInfo.Count() == 0)
                    {
                        return (true, IndexType.Slow);
                    }

                    if (indexInfo.GetAllByIndexType(IndexType.Slow).ToList().Count > 0)
                    {
                        return (true, IndexType.Slow);
                    }

                    return (true, IndexType.Fast);
                }

                return (false, IndexType.None);
            }

            //Index is not in valid state..
            if (indexInfo != null && !indexInfo.Loaded)
                throw new CacheNotLoadedExceptions();
            
            if (GetIndexStatus() == IndexStatus.Incomplete)
            {
                return (true, IndexType.Slow);
            }

            return (false, IndexType.None);
        }

        /// <summary>
        /// A second call returns at once. The scheduler and the event subscriptions are released
        /// only when disposing is true. Setting the scheduler to null makes later Index calls fail
        /// inside their try blocks, so they return false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // If disposing equals true dispose all managed resources.
            if (disposing)
            {
                indexScheduler?.Dispose();
                this.rootIndex.IndexingStarted -= Index_IndexingStarted;
                this.rootIndex.IndexingCompleted -= Index_IndexingCompleted;
                this.pathIndex.IndexingStarted -= Index_IndexingStarted;
                this.pathIndex.IndexingCompleted -= Index_IndexingCompleted;
                this.fsIndex.IndexingStarted -= Index_IndexingStarted;
                this.fsIndex.IndexingCompleted -= Index_IndexingCompleted;
                this.indexErrors.IndexError -= Index_IndexError;
                this.indexScheduler = null;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The finally block confirms the cancel even when Cancel throws; the catch rethrows the
        /// exception unchanged. After Dispose there is no scheduler, so only the confirmation runs.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            {
                this.indexScheduler?.Cancel(info);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                confirmCancel.Confirm();
            }
        }

        #region IIndexer index functions
        /// <summary>
        /// ScheduleFullIndex returns a job id and a reset event. WaitOne has no timeout, so the
        /// caller blocks until the scheduler signals, and the result is then looked up by that id.
        /// Any exception, including a null scheduler after Dispose, returns false.
        /// </summary>
        public bool Index()
        {
            try
            {
                var (id, manualResetEvent) = this.indexScheduler.ScheduleFullIndex();
                manualResetEvent.WaitOne();
                return this.indexScheduler.GetIndexResult(id);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same schedule, wait and fetch sequence as Index, for one path.
        /// </summary>
        public bool IndexPath(IPath path)
        {
            try
            {
                var (id, manualResetEvent) = this.indexScheduler.SchedulePathIndex(path);
                manualResetEvent.WaitOne();
                return this.indexScheduler.GetIndexResult(id);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Queues all the given paths as one job, so a single result covers all of them.
        /// </summary>
        public bool IndexPaths(IEnumerable<IPath> paths)
        {
            try
            {
                var (id, manualResetEvent) = this.indexScheduler.SchedulePathsIndex(paths);
                manualResetEvent.WaitOne();
                return this.indexScheduler.GetIndexResult(id);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Queues the events as one batch, unlike SchedulePaths, which queues stored events one at
        /// a time.
        /// </summary>
        public bool IndexFilesystemEvents(IEnumerable<IO.filesystem.Watcher.IFilesystemEvent> replicaEvents)
        {
            try
            {
                var (id, manualResetEvent) = this.indexScheduler.ScheduleEventIndex(replicaEvents);
                manualResetEvent.WaitOne();
                return this.indexScheduler.GetIndexResult(id);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the blocking call on a thread-pool thread, so the caller's thread is not held by
        /// WaitOne; the pool thread still blocks until the job finishes.
        /// </summary>
        public async Task<bool> IndexAsync()
        {
            return await Task.Run(() => Index());
        }

        public async Task<bool> IndexPathAsync(IPath path)
        {
            return await Task.Run(() => IndexPath(path));
        }

        public async Task<bool> IndexPathsAsync(IEnumerable<IPath> paths)
        {
            return await Task.Run(() => IndexPaths(paths));
        }

        public async Task<bool> IndexFilesystemEventsAsync(IEnumerable<IO.filesystem.Watcher.IFilesystemEvent> events)
        {
            return await Task.Run(() => IndexFilesystemEvents(events));
        }
        #endregion

        /// <summary>
        /// The finalizer passes false, so only the disposed flag and the base disposal run; the
        /// scheduler and event handlers are left alone.
        /// </summary>
        ~Indexer()
        {
            Dispose(false);
        }
    }
}
