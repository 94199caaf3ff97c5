using IO;
using IO.Filter;
using IO.Path;
using Logging;
using Logging.Targets;
using SyncLib.Archive;
using SyncLib.Cancellation;
using SyncLib.Conversion;
using SyncLib.DB;
using SyncLib.DB.Indexing;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;
using SyncLib.Events;
using SyncLib.Filter;
using SyncLib.Messaging.Models.Event;
using SyncLib.Replica;
using SyncLib.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utils.Retry;

namespace SyncLib.Index
{
    public abstract class Indexer : CancellableByToken, IIndexer
    {
        private readonly ILog log = LogManager.GetClassLogger(typeof(Indexer));
        /// <summary>
        /// MAX_INDEX_FAILS_PER_PATH is a static readonly declared further down the class, so it is
        /// initialized when the type is first used, before this instance field runs. Each node
        /// index call gets at most that many attempts (3) before TryExecute gives up.
        /// </summary>
        private readonly TryExecute tryExecute = new TryExecute(MAX_INDEX_FAILS_PER_PATH);
        private readonly LogGroup indexAndSyncLog;
        protected LogGroup logger;
        protected IArchive archive;
        protected IRootNode root;
        protected IIndexInfo indexInfo;
        protected IPathFilter pathFilter;
        protected IIndexscheduler indexScheduler;
        protected IPathFactory pathfactory;
        protected IReplicaChanges replicaChanges;
        protected IFileSystemActionsNew filesystemActions;

        private readonly IndexEventSaver archiveBatchSaver;
        protected bool disposed = false;
        /// <summary>
        /// Shared by every Indexer in the process, so access goes through lock in
        /// AddIndexerToIndexingWorkspaces and RemoveIndexerFromIndexingWorkspaces. A workspace name
        /// appears at most once in the list.
        /// </summary>
        public static List<String> IndexingWorkspaces { get; protected set; } = new List<string>();

        public abstract Boolean IsUpdating { get; protected set; }
        public String WorkspaceName { get; private set; }

        public event EventHandler IndexingStarted;

        public event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;

        public event EventHandler<IndexerErrorEventArgs> IndexError;

        /// <summary>
        /// Guards the Run methods: each one returns false at once unless the status is NotIndexing,
        /// and sets it back to NotIndexing in its finally block.
        /// </summary>
        protected IndexerStatus indexerStatus { get; set; } = 0;

        /// <summary>
        /// The fields are assigned before the logger null check, so a null logger still throws
        /// ArgumentNullException, but only after the other fields are set.
        /// </summary>
        public Indexer(LogGroup logger, IRootNode root, IArchive archive, string workspaceName, IIndexInfo indexInfo, IPathFilter pathFilter, IPathFactory pathfactory, IReplicaChanges replicaChanges,
            IFileSystemActionsNew filesystemActions)
        {
            this.root = root;
            this.logger = logger;
            this.archive = archive;
            this.indexInfo = indexInfo;
            this.pathFilter = pathFilter;
            this.pathfactory = pathfactory;
            this.WorkspaceName = workspaceName;
            this.replicaChanges = replicaChanges;
            this.filesystemActions = filesystemActions;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // Messages written through this sub group go to both the sync log and the index log of
            // this workspace.
            this.indexAndSyncLog = logger.GetSubGroup(new[] { LogTargets.SyncLog(workspaceName), LogTargets.IndexLog(workspaceName) });

            // Archive changes from IndexNode and IndexNodeEvent are queued here and written in
            // batches of 2500; anything still queued is only written by an explicit SaveToArchive
            // call.
            archiveBatchSaver = new IndexEventSaver(archive, 2500);
        }

        /// <summary>
        /// Must run before Index, IndexPath, IndexPaths or IndexReplicaEvents, because those
        /// dereference indexScheduler without a null check; until then their catch blocks turn the
        /// null reference into false.
        /// </summary>
        protected void InitializeIndexScheduler()
        {
            this.indexScheduler = this.CreateIndexScheduler();
            //Set Functions
            this.indexScheduler.SetFullIndexFunc(this.RunIndex);
            this.indexScheduler.SetPathIndexFunct(this.RunIndexPath);
            this.indexScheduler.SetPathsIndexFunc(this.RunIndexPaths);
            this.indexScheduler.SetEventIndexFunc(this.RunIndexReplicEvents);
        }

        protected abstract IBaseUnitOfWork GetUnitOfWork(string workspaceName);

        protected abstract IIndexscheduler CreateIndexScheduler();

        public abstract bool IsIndexed();

        public abstract bool InvalidateIndex();

        /// <summary>
        /// Loads cached data for the indexer, has to be called after instantiation
        /// </summary>
        /// <returns></returns>
        public virtual Boolean Load()
        {
            return true;
        }

        //Index Methods
        public Boolean AddFile(IFileNode fileNode)
        {
            return archive.AddFile(fileNode);
        }

        public Boolean UpdateFile(IPath path, IFileNode fileNode)
        {
            return archive.UpdateFile(path, fileNode);
        }

        public Boolean RenameFile(IPath oldPath, IPath newPath)
        {
            return archive.RenameFile(oldPath, newPath);
        }

        public Boolean DeleteFile(IPath pPath)
        {
            return archive.RemoveFile(pPath);
        }

        public Boolean AddDirectory(IDirectoryNode directoryNode)
        {
            return archive.AddDirectory(directoryNode);
        }

        public Boolean UpdatedDirectory(IPath pPath, IDirectoryNode directoryNode)
        {
            return archive.UpdateDirectory(pPath, directoryNode);
        }

        public Boolean RenamedDirectory(IPath oldPath, IPath newPath)
        {
            return archive.RenameDirectory(oldPath, newPath);
        }

        public Boolean DeletedDirectory(IPath pPath)
        {
            return archive.RemoveDirectory(pPath);
        }

        /// <summary>
        /// Indicates if indexing is possible and returns data for the prefered index method
        /// </summary>
        /// <returns></returns>
        public (Boolean, IndexType) GetPreferedIndexMethod()
        {
            //check index info return false if database is loaded and index exists or index is incomplete
            if (indexInfo != null && indexInfo.Loaded)
            {
                if (GetIndexStatus() == IndexStatus.NotIndexed)
                {
                    if (indexInfo.Count() == 0)
                    {
                        return (true, IndexType.Full);
                    }

                    if (indexInfo.GetAllByIndexType(IndexType.Full).ToList().Count > 0)
                    {
                        return (true, IndexType.Full);
                    }

                    return (true, IndexType.Path);
                }
                return (false, IndexType.None);
            }

            //if database is loaded but the cache is not hot throw a CacheNotLoadedException
            if (indexInfo != null && !indexInfo.Loaded)
            {
                throw new CacheNotLoadedExceptions();
            }

            // With no index info at all, the index status alone decides, and only a full index is
            // ever offered.
            if (GetIndexStatus() == IndexStatus.NotIndexed)
            {
                return (true, IndexType.Full);
            }

            return (false, IndexType.None);
        }

        /// <summary>
        /// Abstract IndexStatus
        /// </summary>
        public abstract IndexStatus GetIndexStatus();

        public abstract bool SetIndexStatus(IndexStatus pIndexStatus);

        /// <summary>
        /// Returns null when the filter rejects the node, and also when the filter result is null;
        /// otherwise it returns the node that passed.
        /// </summary>
        private INodeInfo FilterIgnoredNodeInfo(INodeInfo nodeInfo)
        {
            var nodes = this.FilterIgnoredNodeInfos(new List<INodeInfo> { nodeInfo });
            if (nodes == null)
            {
                return null;
            }

            //if nodes count ist 0 there is no directory in ignored list
            if (nodes.Count == 0)
            {
                return null;
            }

            //return ignored directory
            return nodes[0];
        }

        private List<INodeInfo> FilterIgnoredNodeInfos(List<INodeInfo> nodeInfos)
        {
            //filter all paths which should be ignored
            if (pathFilter == null)
            {
                return nodeInfos;
            }

            return pathFilter.Filter(nodeInfos);
        }

        private List<Node> FilterIgnoredNodes(List<Node> nodes)
        {
            if (pathFilter == null)
            {
                return nodes;
            }

            return pathFilter.Filter(nodes);
        }

        private List<INodeEvent> FilterNodeEvents(List<INodeEvent> nodeEvents)
        {
            var retVal = new List<INodeEvent>();
            foreach (var nodeEvent in nodeEvents)
            {
                var node = FilterIgnoredNodeInfo(nodeEvent.Node);
                if (node != null)
                {
                    retVal.Add(nodeEvent);
                }
            }

            return retVal;
        }

        /// <summary>
        /// File and directory nodes are compared through their own interface Equals, so only the
        /// fields those types compare count. Nodes of different types are never equal.
        /// </summary>
        private bool IsNodeInfoEquel(INodeInfo leftNode, INodeInfo rightNode)
        {
            if (leftNode.Type != rightNode.Type)
            {
                return false;
            }

            if (leftNode.Type == NodeType.File)
            {
                return (leftNode as IFileNode).Equals(rightNode as IFileNode);
            }
            else if (leftNode.Type == NodeType.Directory)
            {
                return (leftNode as IDirectoryNode).Equals(rightNode as IDirectoryNode);
            }
            else
            {
                return leftNode.Equals(rightNode);
            }
        }

        /// <summary>
        /// Stores a failed node in index info and raises IndexError. Because the error keeps
        /// Unsolved status, CheckIfIndexIsCompleteAnd reports the index as incomplete in the
        /// finally block of the running scan. Without index info, nothing is recorded and no event
        /// is raised.
        /// </summary>
        private void OnNodeIndexError(INodeInfo node)
        {
            if (this.indexInfo == null)
            {
                return;
            }
            //Save error to database
            Shared.Index.IndexData indexData = new Shared.Index.IndexData
            {
                RelativePath = node.Path.Relative,
                Parent = node.Path.Parent.Relative,
                IndexType = Convert(this.indexerStatus),
                NodeType = node.Type,
                EventType = null
            };
            indexInfo.AddError(indexData);
            IndexError?.Invoke(this, new IndexerErrorEventArgs(indexData));
        }

        /// <summary>
        /// Batch variant: all errors are added in one AddErrors call and reported in one IndexError
        /// event.
        /// </summary>
        private void OnNodeIndexErrors(IEnumerable<INodeInfo> nodes)
        {
            if (this.indexInfo == null)
            {
                return;
            }

            //Save error to database
            var indexDatas = new List<Shared.Index.IndexData>();
            foreach (var node in nodes)
            {
                indexDatas.Add(new Shared.Index.IndexData
                {
                    RelativePath = node.Path.Relative,
                    Parent = node.Path.Parent.Relative,
                    IndexType = Convert(this.indexerStatus),
                    NodeType = node.Type,
                    EventType = null
                });
            }

            indexInfo.AddErrors(indexDatas);
            IndexError?.Invoke(this, new IndexerErrorEventArgs(indexDatas));
        }

        /// <summary>
        /// Same as the node variant, but it also records the event type that failed.
        /// </summary>
        private void OnNodeIndexError(INodeEvent node)
        {
            if (this.indexInfo == null)
            {
                return;
            }
            //Save error to database
            Shared.Index.IndexData indexData = new Shared.Index.IndexData
            {
                RelativePath = node.Node.Path.Relative,
                Parent = node.Node.Path.Parent.Relative,
                IndexType = Convert(this.indexerStatus),
                NodeType = node.Node.Type,
                EventType = node.EventType
            };
            indexInfo.AddError(indexData);
            IndexError?.Invoke(this, new IndexerErrorEventArgs(indexData));
        }

        /// <summary>
        /// Replica-event variant, for lookups that pass the replica event as their info.
        /// </summary>
        private void OnNodeIndexError(Event.IReplicaEvent replicaEvent)
        {
            if (this.indexInfo == null)
            {
                return;
            }
            //Save error to database
            Shared.Index.IndexData indexData = new Shared.Index.IndexData
            {
                RelativePath = replicaEvent.Path.Relative,
                Parent = replicaEvent.Path.Parent.Relative,
                IndexType = Convert(this.indexerStatus),
                NodeType = replicaEvent.NodeType,
                EventType = null
            };
            indexInfo.AddError(indexData);
            IndexError?.Invoke(this, new IndexerErrorEventArgs(indexData));
        }

        private void OnNodeIndexErrors(IEnumerable<INodeEvent> nodes)
        {
            if (this.indexInfo == null)
            {
                return;
            }

            //Save error to database
            var indexDatas = new List<Shared.Index.IndexData>();
            foreach (var node in nodes)
            {
                indexDatas.Add(new Shared.Index.IndexData
                {
                    RelativePath = node.Node.Path.Relative,
                    Parent = node.Node.Path.Parent.Relative,
                    IndexType = Convert(this.indexerStatus),
                    NodeType = node.Node.Type,
                    EventType = node.EventType
                });
            }

            indexInfo.AddErrors(indexDatas);
            IndexError?.Invoke(this, new IndexerErrorEventArgs(indexDatas));
        }

        /// <summary>
        /// Maps the running scan kind onto the stored index type; NotIndexing and any unknown value
        /// map to Full.
        /// </summary>
        private IndexType Convert(IndexerStatus indexStatus)
        {
            switch (indexStatus)
            {
                case IndexerStatus.FullIndex:
                    return IndexType.Full;

                case IndexerStatus.PathIndex:
                    return IndexType.Path;

                case IndexerStatus.ReplicaIndex:
                    return IndexType.Replica;

                default:
                    return IndexType.Full;
            }
        }

        /// <summary>
        /// Checks if index is complets by looking up index info table.
        /// </summary>
        /// <returns></returns>
        private bool CheckIfIndexIsCompleteAnd()
        {
            if (indexInfo == null)
            {
                return true;
            }

            //Check index_info if ReasonType Unkown exists which indicates that there where items not indexed
            if (indexInfo.GetAllByReason(IndexReason.Unkown).Count() > 0)
            {
                return false;
            }

            //Check if there where errors when indexing
            if (indexInfo.GetUnresolvedAndNotIgnoredErrors().Count() > 0)
            {
                return false;
            }

            return true;
        }

        //Events
        //INodeInfo Transform Method

        /// <summary>
        /// Transform ReplicaEvent to NodeInfo
        /// </summary>
        /// <param name="pReplicaEvent"></param>
        /// <returns></returns>
        private INodeEvent ConstructNodeEvent(Event.IReplicaEvent pReplicaEvent, INodeInfo pFilesystemNode, INodeInfo pArchiveNode)
        {
            if (pReplicaEvent.EventType == ReplicaEventType.Renamed && pReplicaEvent.IsRenameCandidate)
            {
                if (!this.filesystemActions.NodeExists(pReplicaEvent.Path))
                {
                    pReplicaEvent.EventType = ReplicaEventType.Deleted;
                }
            }

            //Get NodeInfo (if EventType is deleted we have to get the node from the archive else its from filesystem
            INodeInfo node = pReplicaEvent.EventType == ReplicaEventType.Deleted ? pArchiveNode : pFilesystemNode;

            if (node == null)
            {
                throw new Exception("Relevant Node for FS event is null - can happen when node is quickly deleted and created again.");
            }

            EventType eventType = EventType.Created;
            bool isSpecialEventType = false;

            //for the EventType we have to distinguish between thrown events (from event system eventtype) and processed events (from archive compare eventtype)
            //Processed Events
            if (pReplicaEvent.EventType == ReplicaEventType.Processed)
            {
                //this means the event is not a real eventtype!
                //---> we identified an item which should be updated but NOT deleted or thrown new created event so we guess the member
                //     is realy existing on the filesystem

                isSpecialEventType = true;
            }
            else
            {
                //we got a real eventtype so cast it to our type
                eventType = EventTypeConverter.Convert(pReplicaEvent.EventType);
                //if it is a Rename which target is a directory we have to update all childs so convert to special eventtype
                if (eventType == EventType.Rename && node.Type == NodeType.Directory)
                {
                    eventType = EventType.RenameDir;
                }
            }

            return new NodeEvent(node, eventType, SyncPathType.None, pReplicaEvent.IsRenameCandidate, isSpecialEventType);
        }

        /// <summary>
        /// Paths whose stored errors were marked for retry. RunIndexPaths appends these to the
        /// requested paths.
        /// </summary>
        private List<IPath> GetRetryIndexPaths()
        {
            if (this.indexInfo != null && indexInfo.Loaded)
            {
                return indexInfo.GetAllBySolution(IndexSolution.Retry).Select(i =>
                {
                    return pathfactory.CreateFromRelativePath(i.RelativePath);
                }).ToList();
            }
            else
            {
                return new List<IPath>();
            }
        }

        /// <summary>
        /// Removes retry entries right after they were read, before they are scanned again. A path
        /// that fails again is recorded as a new error by the error handlers.
        /// </summary>
        private bool RemoveRetryIndexPaths()
        {
            if (this.indexInfo != null && indexInfo.Loaded)
            {
                return indexInfo.RemoveBySolution(IndexSolution.Retry);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Disposes the scheduler only on an explicit Dispose; on the finalizer path it is only
        /// dropped. The disposed flag makes repeated calls do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.indexScheduler?.Dispose();
            }

            // Indicate that the instance has been disposed.
            this.indexScheduler = null;
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Confirm is called in finally, so the cancel is confirmed even when cancelling the
        /// scheduler throws; the exception still propagates.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            {
                if (this.indexScheduler != null)
                {
                    ((ICancellable)this.indexScheduler).Cancel(info);
                }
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

        ~Indexer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Blocks the calling thread until the scheduler has run the full index; the scheduler
        /// calls RunIndex through the function set in InitializeIndexScheduler. Any exception,
        /// including a null scheduler, is reported as false.
        /// </summary>
        public virtual bool Index()
        {
            try
            {
                var (guid, waitHandle) = this.indexScheduler.ScheduleFullIndex();
                waitHandle.WaitOne();
                return this.indexScheduler.GetIndexResult(guid);
            }
            catch
            {
                return false;
            }
        }

        public bool IndexPath(IPath path)
        {
            try
            {
                var (guid, waitHandle) = this.indexScheduler.SchedulePathIndex(path);
                waitHandle.WaitOne();
                return this.indexScheduler.GetIndexResult(guid);
            }
            catch
            {
                return false;
            }
        }

        public bool IndexPaths(IEnumerable<IPath> paths)
        {
            try
            {
                var (guid, waitHandle) = this.indexScheduler.SchedulePathsIndex(paths);
                waitHandle.WaitOne();
                return this.indexScheduler.GetIndexResult(guid);
            }
            catch
            {
                return false;
            }
        }

        public bool IndexReplicaEvents(IEnumerable<Event.IReplicaEvent> replicaEvents)
        {
            try
            {
                var (guid, waitHandle) = this.indexScheduler.ScheduleEventIndex(replicaEvents);
                waitHandle.WaitOne();
                return this.indexScheduler.GetIndexResult(guid);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the blocking Index call on a pool thread. ConfigureAwait(true) resumes on the
        /// caller's context once it finishes.
        /// </summary>
        public async Task<bool> IndexAsync()
        {
            return await Task.Run(() => Index()).ConfigureAwait(true);
        }

        public async Task<bool> IndexPathAsync(IPath path)
        {
            return await Task.Run(() => IndexPath(path)).ConfigureAwait(true);
        }

        public async Task<bool> IndexPathsAsync(IEnumerable<IPath> paths)
        {
            return await Task.Run(() => IndexPaths(paths)).ConfigureAwait(true);
        }

        public async Task<bool> IndexReplicEventsAsync(IEnumerable<Event.IReplicaEvent> events)
        {
            return await Task.Run(() => IndexReplicaEvents(events)).ConfigureAwait(true);
        }

        /// <summary>
        /// Indexes the full FS
        /// </summary>
        private bool RunIndex()
        {
            bool cancelled = false;
            // Checked before the try block, so a busy call leaves the running scan's status and
            // raises no IndexingCompleted.
            if (indexerStatus != IndexerStatus.NotIndexing)
            {
                return false;
            }
            try
            {
                ThrowWhenCancelled();

                indexerStatus = IndexerStatus.FullIndex;

                //setLogger for the index process
                indexAndSyncLog.Info("----- Full index -----");

                //add indexer to indexing workspaces list
                AddIndexerToIndexingWorkspaces();

                //mark as indexing
                MarkAsIndexing();

                indexAndSyncLog.Info("----- Clear archive -----");
                // Clearing happens before the scan, so an aborted full index leaves the archive
                // partly filled; the status is then NotIndexed, which makes GetPreferedIndexMethod
                // offer indexing again.
                archive.Clear();

                IndexRoot();

                return true;
            }
            catch (OperationCanceledException)
            {
                cancelled = true;
                indexAndSyncLog.Error("----- Operation cancelled fill index -----");
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            catch (Exception ex)
            {
                indexAndSyncLog.Error("----- Fatal error during full index -----", ex);
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            finally
            {
                // Runs for success, cancel and error alike: incomplete index info always wins and
                // reports failure. Success is reported only when index info is complete and no
                // cancel occurred. A plain exception leaves cancelled false, so it is reported as
                // success when index info is complete.
                if (!CheckIfIndexIsCompleteAnd())
                {
                    indexAndSyncLog.Error("RunIndex->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    SetIndexStatus(IndexStatus.NotIndexed);
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Full));
                }
                else if(!cancelled)
                {
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.SuccessArgs(IndexType.Full));
                }
                else
                {
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Full));
                }

                //remove indxer from indexing workspaces list
                RemoveIndexerFromIndexingWorkspaces();

                // Reset last, so a new scan cannot start before the completion event has been
                // raised.
                indexerStatus = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// Index a single path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool RunIndexPath(IPath path)
        {
            bool cancelled = false;
            if (indexerStatus != IndexerStatus.NotIndexing)
            {
                return false;
            }
            try
            {
                ThrowWhenCancelled();

                this.indexerStatus = IndexerStatus.PathIndex;

                //setLogger for the index process
                indexAndSyncLog.Info("----- Start indexing one path -----");

                //add indexer to indexing workspaces list
                AddIndexerToIndexingWorkspaces();

                //mark as indexing
                MarkAsIndexing();

                //get data from fs
                filesystemActions.TryGetNode(path, out INodeInfo nodeInfo);
                // TryGetNode's return value is ignored; only a null node decides that there is
                // nothing to index.
                if (nodeInfo == null)
                {
                    indexAndSyncLog.Info($"----- Stop one path index no path to index -----");
                    SetIndexStatus(IndexStatus.Indexed);
                    CleanupAfterIndexing(DateTime.MinValue);
                    return true;
                }

                indexAndSyncLog.Info($"----- Clear path in archive -----");
                this.archive.RemoveNode(nodeInfo);

                //save starttime
                DateTime startTime = DateTime.Now;

                SetupBeforeIndexing();
                IndexBaseNode(nodeInfo);
                //cleanup
                CleanupAfterIndexing(startTime);
                return true;
            }
            catch (OperationCanceledException)
            {
                cancelled = true;
                indexAndSyncLog.Error("----- Operation cancelled indexing one path -----");
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            catch (Exception ex)
            {
                indexAndSyncLog.Error("----- Fatal error during indexing one path -----", ex);
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            finally
            {
                if (!CheckIfIndexIsCompleteAnd())
                {
                    indexAndSyncLog.Error("RunIndexPath->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    SetIndexStatus(IndexStatus.NotIndexed);
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Path));
                }
                else if(!cancelled)
                {
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.SuccessArgs(IndexType.Path));
                }
                else
                {
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Path));
                }

                //remove indxer from indexing workspaces list
                RemoveIndexerFromIndexingWorkspaces();

                indexerStatus = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// Index multiple paths
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool RunIndexPaths(IEnumerable<IPath> paths)
        {
            bool cancelled = false;
            if (indexerStatus != IndexerStatus.NotIndexing)
            {
                return false;
            }
            try
            {
                ThrowWhenCancelled();

                this.indexerStatus = IndexerStatus.PathIndex;

                //setLogger for the index process
                indexAndSyncLog.Info("----- Start indexing one path -----");

                //add indexer to indexing workspaces list
                AddIndexerToIndexingWorkspaces();

                //mark as indexing
                MarkAsIndexing();

                var nodeInfos = new List<INodeInfo>();

                // Copies the paths into a new list, so the caller's sequence is enumerated only
                // once and is not changed.
                var allPaths = paths.ToList();
                allPaths.AddRange(GetRetryIndexPaths());

                //remove all solved retry index paths
                RemoveRetryIndexPaths();

                foreach (var filePath in allPaths)
                {
                    ThrowWhenCancelled();
                    //get data from fs
                    if (filesystemActions.TryGetNode(filePath, out INodeInfo nodeInfo))
                    {
                        nodeInfos.Add(nodeInfo);
                    }
                }

                // The ignore filter runs before RemoveNodes, so ignored paths keep their archive
                // entries.
                nodeInfos = this.FilterIgnoredNodeInfos(nodeInfos);
                if (nodeInfos.Count == 0)
                {
                    indexAndSyncLog.Info($"----- Stop one path index no path to index -----");
                    SetIndexStatus(IndexStatus.Indexed);
                    CleanupAfterIndexing(DateTime.MinValue);
                    return true;
                }

                indexAndSyncLog.Info($"----- Clear path in archive -----");
                this.archive.RemoveNodes(nodeInfos);

                //save starttime
                DateTime startTime = DateTime.Now;

                this.SetupBeforeIndexing();

                // IndexBaseNode sets the status to Indexed after each node, so the status is
                // Indexed as soon as the first node is done, while later nodes are still pending.
                nodeInfos.ForEach(node =>
                {
                    this.IndexBaseNode(node);
                });

                //cleanup
                this.CleanupAfterIndexing(startTime);
                return true;
            }
            catch (OperationCanceledException)
            {
                cancelled = true;
                indexAndSyncLog.Error("----- Operation cancelled indexing paths -----");
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            catch (Exception ex)
            {
                indexAndSyncLog.Error("----- Fatal error during indexing paths -----", ex);
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            finally
            {
                if (!CheckIfIndexIsCompleteAnd())
                {
                    indexAndSyncLog.Error("RunIndexPaths->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    SetIndexStatus(IndexStatus.NotIndexed);
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Path));
                }
                else if (!cancelled)
                {
                    this.IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.SuccessArgs(IndexType.Path));
                }
                else
                {
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Path));
                }

                //remove indxer from indexing workspaces list
                this.RemoveIndexerFromIndexingWorkspaces();

                indexerStatus = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// Event driven update: merge duplicate events, convert them to node events, add the
        /// children of renamed or deleted directories, merge again, update the archive, then pass
        /// the indexed events to replicaChanges. Returns true only when HandleEvents produced at
        /// least one event.
        /// </summary>
        private bool RunIndexReplicEvents(IEnumerable<Event.IReplicaEvent> replicaEvents)
        {
            List<INodeEvent> indexedEvents;

            var operationFailed = false;
            List<DB.Models.Event> retVal = new List<DB.Models.Event>();
            if (this.indexerStatus != IndexerStatus.NotIndexing)
            {
                return false;
            }
            try
            {
                ThrowWhenCancelled();

                this.indexerStatus = IndexerStatus.ReplicaIndex;

                //setLogger for the index process
                this.indexAndSyncLog.Info("----- Start path index -----");

                //add indexer to indexing workspaces list
                this.AddIndexerToIndexingWorkspaces();

                //mark as indexing
                this.MarkAsIndexing();

                //Remove double paths
                this.indexAndSyncLog.Info("----- Remove double paths -----");
                // First merge: one event per path and event type, so that NodeChanged and the file
                // system lookups run once per path.
                replicaEvents = this.RemoveDoublePaths(replicaEvents.ToList());
                //Get the changed paths
                this.indexAndSyncLog.Info("----- Get changed paths -----");
                List<INodeEvent> replicaNodeEvents = this.CreateNodeEventsFromReplicaEvents(replicaEvents);
                //Get renamed events from parent
                this.indexAndSyncLog.Info("----- Get changes from rename -----");
                // Child events of directory events are added here. The second merge lets one event
                // per path win, since a child can also have its own event.
                replicaNodeEvents.AddRange(this.GetRenameEvents(replicaNodeEvents));

                //Remove double paths
                this.indexAndSyncLog.Info("----- Remove double paths -----");
                replicaNodeEvents = this.RemoveDoublePaths(replicaNodeEvents);

                if (replicaNodeEvents.Count > 0)
                {
                    //Index the changed nodevents
                    replicaNodeEvents = replicaNodeEvents.OrderByDescending(ne => ne.EventType == EventType.Deleted).ThenBy(ne => ne.Node.Type == NodeType.Directory).ThenBy(ne => ne.Node.Path.Relative.Length).ToList();

                    var indexStartTime = DateTime.Now;
                    this.SetupBeforeIndexing();

                    // IndexPaths is lazy. ToList forces the whole scan, including the final batch
                    // save and the closing of the database connection, before the cleanup and the
                    // handling below.
                    indexedEvents = IndexPaths(replicaNodeEvents).ToList();

                    this.CleanupAfterIndexing(indexStartTime);

                    //Transform Index results to events
                    //---> create NodeEvent objects out of it
                    this.indexAndSyncLog.Info("----- Create events from new indexed paths -----");
                    //transform to NodeEvents and Handle all NodeEvents for Rename and so on

                    var handleTask = Task.Run(() =>
                    {
                        // When replicaChanges is null the task result is null and AddRange throws
                        // ArgumentNullException. That lands in the general catch and the run
                        // returns false.
                        return this.replicaChanges?.HandleEvents(indexedEvents);
                    });

                    // Result blocks until HandleEvents is done; a failure inside it arrives here
                    // as an AggregateException and is handled by the general catch.
                    retVal.AddRange(handleTask.Result);

                    this.indexAndSyncLog.Info("----- Finish indexing -----");
                }
                else
                {
                    this.indexAndSyncLog.Info($"----- Stop path index no paths to index -----");
                    SetIndexStatus(IndexStatus.Indexed);
                    CleanupAfterIndexing(DateTime.MinValue);
                }

                return retVal.Count > 0;
            }
            catch (OperationCanceledException)
            {
                // Only a cancel sets operationFailed. A plain exception still reports success in
                // finally when index info is complete.
                operationFailed = true;
                this.indexAndSyncLog.Error("----- Operation cancelled fs path index -----");
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            catch (Exception ex)
            {
                this.indexAndSyncLog.Error("----- Fatal error during fs path index -----", ex);
                SetIndexStatus(IndexStatus.NotIndexed);
                return false;
            }
            finally
            {
                if (!CheckIfIndexIsCompleteAnd())
                {
                    indexAndSyncLog.Error("RunIndexReplicEvents->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    SetIndexStatus(IndexStatus.NotIndexed);
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Replica));
                }
                else if (!operationFailed)
                {
                    this.IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.SuccessArgs(IndexType.Replica));
                }
                else
                {
                    IndexingCompleted?.Invoke(this, IndexerCompletedEventArgs.FailedArgs(IndexType.Replica));
                }

                this.RemoveIndexerFromIndexingWorkspaces();

                this.indexerStatus = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// Loads index info once. It turns every Unsolved error into Retry so the next multi-path
        /// scan picks those paths up. The completeness check runs after that switch, so errors now
        /// marked Retry still count as long as they are unresolved and not ignored.
        /// </summary>
        protected void InitializeIndexInfo()
        {
            if (indexInfo != null && !indexInfo.Loaded)
            {
                indexInfo.LoadIntoCache();

                //check for retry items and mark for retry index
                indexInfo.UpdateAllSolutions(IndexSolution.Unsolved, IndexSolution.Retry);
                if (!CheckIfIndexIsCompleteAnd())
                {
                    indexAndSyncLog.Error("InitializeIndexInfo->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    SetIndexStatus(IndexStatus.NotIndexed);
                }
            }
        }

        /// <summary>
        /// Returns the status before the switch to Indexing; no shown caller uses that value.
        /// </summary>
        private IndexStatus MarkAsIndexing()
        {
            this.IsUpdating = true;
            var status = GetIndexStatus();
            SetIndexStatus(IndexStatus.Indexing);
            return status;
        }

        /// <summary>
        /// Scans from the sync root. Nothing happens if the root is filtered out; in that case the
        /// status stays Indexing until a later scan changes it.
        /// </summary>
        private void IndexRoot()
        {
            INodeInfo nodeInfo = new LocalDirectoryNode(root, filesystemActions.Filesystem);
            //Check for upddating
            nodeInfo = ReturnRootPathIfWeAreUpdatingElseEmpty(nodeInfo);
            //if the path is empty something went wrong return
            if (nodeInfo == null)
            {
                indexAndSyncLog.Info("----- full sync stopped root path is null -----");
                return;
            }

            nodeInfo = FilterIgnoredNodeInfo(nodeInfo);
            if (nodeInfo == null)
            {
                indexAndSyncLog.Info("----- full sync stopped all nodes are in the ignore list -----");
                return;
            }

            //save starttime
            DateTime startTime = DateTime.Now;

            this.SetupBeforeIndexing();

            IndexBaseNode(nodeInfo);
            //cleanup
            this.CleanupAfterIndexing(startTime);
        }

        /// <summary>
        /// Under a full index it always returns a fresh root node for the sync root and logs an
        /// error; otherwise it returns the given node unchanged. The name suggests otherwise, but
        /// the result is never null here.
        /// </summary>
        private INodeInfo ReturnRootPathIfWeAreUpdatingElseEmpty(INodeInfo path)
        {
            if (indexerStatus == IndexerStatus.FullIndex)
            {
                indexAndSyncLog.Error($"Archiving is in updating state but no update is in progress!!!");
                indexAndSyncLog.Error($"Initiating full scan");
                path = new LocalDirectoryNode(root, filesystemActions.Filesystem);
            }
            return path;
        }

        /// <summary>
        /// IndexingStarted is raised again by every scan, even when IsUpdating is already true.
        /// </summary>
        private void SetupBeforeIndexing()
        {
            this.IndexingStarted?.Invoke(this, new EventArgs());
            indexAndSyncLog.Info($"----- Start indexing -----");
            IsUpdating = true;
        }

        /// <summary>
        /// Keeps one database connection open for the whole subtree and always closes it in
        /// finally. Per-node failures are recorded as index errors, and the status is set to
        /// Indexed even when some nodes failed.
        /// </summary>
        private void IndexBaseNode(INodeInfo nodeInfo)
        {
            try
            {
                archive.OpenContinuousDatabaseConnection();

                try
                {
                    tryExecute.Execute(() => IndexNode(nodeInfo), nodeInfo);
                    // Writes whatever is still queued in the batch. Its save errors name the
                    // affected nodes and are stored as index errors.
                    archiveBatchSaver.SaveToArchive();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (IndexEventSaver.IndexSaveError indexSaveError)
                {
                    this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                }
                catch (TryExecute.ExecutionFailedException ex)
                {
                    if (ex.HasInfo)
                    {
                        this.OnNodeIndexError(ex.Info[0] as INodeInfo);
                    }
                }

                SetIndexStatus(IndexStatus.Indexed);
            }
            finally
            {
                archive.CloseContinuousDatabaseConnection();
            }

        }

        /// <summary>
        /// Compares disk against the archive for one node and queues an add, update or remove. For
        /// a directory it then recurses into the filtered children, each one with its own retry and
        /// error handling, so one failing child does not stop its siblings.
        /// </summary>
        private void IndexNode(INodeInfo nodeInfo)
        {
            ThrowWhenCancelled();

            // An empty relative path marks the sync root itself; the archive keeps no entry for
            // it, so no add, update or remove is queued for the root.
            bool isFilesystemActionsRoot = string.IsNullOrEmpty(nodeInfo.Path.Relative);
            if (!isFilesystemActionsRoot)
            {
                //Dont try to save filesystem action root because its not known by the archive (path does not fit --> always root since its the syncanchor)

                //Add node to archive nevertheless if directory or file
                //---> check if really exists on fs and in archive
                if (filesystemActions.NodeExists(nodeInfo.Path))
                {
                    //we have to check archive for rename cases so we have given the path filesystem datas for the nodes and get the archive datas
                    if (archive.TryGetNode(nodeInfo.Path, out INodeInfo archiveData))
                    {
                        if (!IsNodeInfoEquel(nodeInfo, archiveData))
                        {
                            archiveBatchSaver.UpdateNode(nodeInfo.Path, nodeInfo);
                        }
                    }
                    else
                    {
                        //true --> new item not in archive --> current node is null and we have update the archive
                        archiveBatchSaver.AddNode(nodeInfo.Path, nodeInfo);
                    }
                }
                else
                {
                    //File not exists any more on fs so remove it from archive, we filter for root and so on for filesystem and archive
                    if (archive.TryGetNode(nodeInfo.Path, out INodeInfo archiveData))
                    {
                        archiveBatchSaver.RemoveNode(archiveData.Path, archiveData);
                    }
                }
            }
            //Check if its a directory, because we need to process its content too
            if (nodeInfo.Type == NodeType.Directory)
            {
                var isSyncAnchorRoot = true;
                // The double assignment has the same effect as a single one.
                isSyncAnchorRoot = isSyncAnchorRoot = filesystemActions.NodeExists(nodeInfo.Path);
                if (isFilesystemActionsRoot)
                {
                    //if it is the filesystem action root we do not have a path at this point so we just have to assume its the root
                    //				--> not a perfect way but ok (alternative would be to get all items and update the complete archive :-( )
                    isSyncAnchorRoot = true;
                }

                // The directory no longer exists on disk, so it is queued for removal and its
                // children are not listed.
                if (!isSyncAnchorRoot)
                {
                    //true --> there is no directory but there has to be a directory in our node - recursive certain node is a
                    //directory so we have to catch data after that!
                    archiveBatchSaver.RemoveNode(nodeInfo.Path, nodeInfo);
                    return;
                }

                //here we have to assume its a directory
                var nodeList = filesystemActions.GetChildNodes(nodeInfo.Path);

                //Filter all Childs
                if (pathFilter != null)
                {
                    nodeList = pathFilter.Filter(nodeList);
                }

                //Get all paths of subdirectories
                foreach (var childNode in nodeList.ToList())
                {
                    ThrowWhenCancelled();
                    try
                    {
                        tryExecute.Execute(() => IndexNode(childNode), childNode);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (IndexEventSaver.IndexSaveError indexSaveError)
                    {
                        this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                    }
                    catch (TryExecute.ExecutionFailedException ex)
                    {
                        if (ex.HasInfo)
                        {
                            this.OnNodeIndexError(ex.Info[0] as INodeInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazy iterator: nothing runs until enumeration, and the final save, the status change and
        /// the closing of the connection happen only when it is fully enumerated or disposed. Only
        /// events whose indexing returned true are yielded; the list passed in can grow or shrink
        /// in AddParentForNodeAndSave while it is being read.
        /// </summary>
        private IEnumerable<INodeEvent> IndexPaths(List<INodeEvent> nodeEvents)
        {
            try
            {
                archive.OpenContinuousDatabaseConnection();
                //because when cancelled in the middle of indexing we have to db context but
                //cant save events for batch saving we save all events in one batch process - save 1000den per step to preserve memory_out_of_range exceptions

                var nodeEventPackages = ListExt.ChunkList(nodeEvents, 10000);
                foreach (var nodeEventPackage in nodeEventPackages)
                {
                    ThrowWhenCancelled();
                    foreach (var nodeEvent in nodeEventPackage)
                    {
                        ThrowWhenCancelled();
                        bool indexSuccessfull = false;
                        try
                        {
                            // Failures and ParentNotFound are handled inside IndexNodeEvent, which
                            // returns false for them. Only a result of true yields the event.
                            indexSuccessfull = tryExecute.Execute(() => IndexNodeEvent(nodeEvent, nodeEvents), nodeEvent, nodeEvents);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }

                        catch (IndexEventSaver.IndexSaveError indexSaveError)
                        {
                            this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                        }
                        catch (TryExecute.ExecutionFailedException ex)
                        {
                            if (ex.HasInfo)
                            {
                                this.OnNodeIndexError(ex.Info[0] as INodeEvent);
                            }
                        }

                        if (indexSuccessfull)
                        {
                            //index finished return core events to process inside core controller
                            yield return nodeEvent;
                        }
                    }
                }

                try
                {
                    archiveBatchSaver.SaveToArchive();
                }
                catch (IndexEventSaver.IndexSaveError indexSaveError)
                {
                    this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                }

                SetIndexStatus(IndexStatus.Indexed);
                yield break;
            }
            finally
            {
                archive.CloseContinuousDatabaseConnection();
            }
        }

        /// <summary>
        /// Deletes are removed from the archive directly, not through the batch. Other events
        /// update an existing entry, whether its casing matches or not, and add new ones. A
        /// ParentNotFound error makes it add the missing parent chain from disk; any other error
        /// returns false.
        /// </summary>
        private bool IndexNodeEvent(INodeEvent nodeEvent, List<INodeEvent> nodeEvents)
        {
            ThrowWhenCancelled();
            try
            {
                if (nodeEvent.EventType == EventType.Deleted)
                {
                    //try to remove from archive no matter if filesystem does not exit's any more
                    archive.RemoveNode(nodeEvent.Node);
                }
                else
                {
                    //we have to check archive for rename cases so we have given the path filesystem datas for the nodes and get the archive datas

                    //Let's check if the character cases are the same and we have only be dealing with a rename
                    if (archive.TryGetNodeWithCasing(nodeEvent.Node.Path, out INodeInfo info))
                    {
                        this.archiveBatchSaver.UpdateNode(nodeEvent.Node.Path, nodeEvent.Node);
                    }
                    else
                    {
                        if (archive.TryGetNode(nodeEvent.Node.Path, out INodeInfo archiveData))
                        {
                            this.archiveBatchSaver.UpdateNode(nodeEvent.Node.Path, nodeEvent.Node);
                        }
                        else
                        {
                            //true --> new item not in archive --> current node is null and we have update the archive
                            archiveBatchSaver.AddNode(nodeEvent.Node.Path, nodeEvent.Node);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //if parent is not found we have to index it too so create parent node event to index first
                if (ex is global::Messaging.SyncException && (ex as global::Messaging.SyncException).Code == global::Messaging.Enum.ResponseCode.ParentNotFound)
                {
                    this.indexAndSyncLog.Error($"[ParentNotFound] Exception occurred while trying to save node for path {nodeEvent.Node.Path.Relative}. " +
                                    $"Will try to create and save node for parent path {nodeEvent.Node.Path.Parent}. \n --> {ex.Message}");
                    if (!AddParentForNodeAndSave(nodeEvent, nodeEvents))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the parent from disk, walking further up while the parent of a parent is also
        /// missing, then retries the original node. If the parent no longer exists on disk, the
        /// event is removed from nodeEvents and the method still returns true.
        /// </summary>
        private bool AddParentForNodeAndSave(INodeEvent nodeEvent, List<INodeEvent> nodeEvents)
        {
            //Parent Node from FS
            if (filesystemActions.TryGetNode(nodeEvent.Node.Path.Parent, out INodeInfo parentNode))
            {
                //Create a new NodeEvent out of the parent node
                var parentNodeEvent = new NodeEvent(parentNode, EventType.Created, SyncPathType.None);
                try
                {
                    //Add parent node to archive
                    archiveBatchSaver.AddNode(parentNode.Path, parentNode);
                }
                catch (Exception ex)
                {
                    //check the parent node hasnt an missing parent node
                    if (ex is global::Messaging.SyncException && (ex as global::Messaging.SyncException).Code == global::Messaging.Enum.ResponseCode.ParentNotFound)
                    {
                        if (!AddParentForNodeAndSave(parentNodeEvent, nodeEvents))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                //Add the parent node event to nodeEvents Collection
                nodeEvents.Add(parentNodeEvent);
                //try to add node to archive again
                this.archiveBatchSaver.AddNode(nodeEvent.Node.Path, nodeEvent.Node);
            }
            else
            {
                //Parent Node is not on FS so its deleted lets exclude it from the list
                nodeEvents.Remove(nodeEvent);
            }

            return true;
        }

        private void AddIndexerToIndexingWorkspaces()
        {
            lock (IndexingWorkspaces)
            {
                if (!IndexingWorkspaces.Contains(this.WorkspaceName))
                {
                    IndexingWorkspaces.Add(this.WorkspaceName);
                }
            }
        }

        private void RemoveIndexerFromIndexingWorkspaces()
        {
            lock (IndexingWorkspaces)
            {
                if (IndexingWorkspaces.Contains(this.WorkspaceName))
                {
                    IndexingWorkspaces.Remove(this.WorkspaceName);
                }
            }
        }

        /// <summary>
        /// Turns raw events into node events. Events for the root (empty relative and absolute
        /// path), casing-only deletes and events whose node is unchanged are dropped. File system
        /// lookup failures are stored as index errors and the event is skipped.
        /// </summary>
        private List<INodeEvent> CreateNodeEventsFromReplicaEvents(IEnumerable<Event.IReplicaEvent> replicaEvents)
        {
            var replicaNodeEvents = new List<INodeEvent>();

            foreach (Event.IReplicaEvent replicaEvent in replicaEvents)
            {
                ThrowWhenCancelled();

                //On this stage if the rename is a Rename directory we have no path so just ignore the error
                if (string.IsNullOrEmpty(replicaEvent.Path.Relative) && string.IsNullOrEmpty(replicaEvent.Path.Absolute))
                {
                    continue;
                }

                if (RenameDeleteIsStillOnFileSysteMCaseInsensitive(replicaEvent))
                {
                    continue;
                }

                INodeInfo filesystemNode = null;
                bool existsOnFilesystem;
                try
                {
                    // The lambda writes filesystemNode through out, so after a successful call the
                    // captured local holds the node that was found.
                    existsOnFilesystem = tryExecute.Execute(() => filesystemActions.TryGetNode(replicaEvent.Path, out filesystemNode), replicaEvent);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (IndexEventSaver.IndexSaveError indexSaveError)
                {
                    this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                    continue;
                }
                catch (TryExecute.ExecutionFailedException ex)
                {
                    if (ex.HasInfo)
                    {
                        this.OnNodeIndexError(ex.Info[0] as Event.IReplicaEvent);
                    }
                    continue;
                }

                var existsInArchive = this.archive.TryGetNodeWithCasing(replicaEvent.Path, out INodeInfo archiveNode);

                //Check for changed node
                if (NodeChanged(replicaEvent.EventType, existsOnFilesystem, filesystemNode, existsInArchive, archiveNode))
                {
                    //So do some processing things if node realy exists on filesystem and archive
                    if (existsOnFilesystem && existsInArchive)
                    {
                        //a rename of an item that exists on filesystem and archive is mapped to created for files and updated for directories
                        if (replicaEvent.EventType == ReplicaEventType.Renamed)
                        {
                            replicaEvent.EventType = replicaEvent.NodeType == NodeType.File ? ReplicaEventType.Created : ReplicaEventType.Updated;
                        }

                    }

                    //And add to replica event list
                    try
                    {
                        replicaNodeEvents.Add(ConstructNodeEvent(replicaEvent, filesystemNode, archiveNode));
                    }
                    catch (Exception)
                    {
                        //eventually node will be removed
                        continue;
                    }
                }
            }

            return replicaNodeEvents;
        }

        /// <summary>
        /// A deleted rename candidate that still exists on disk is a case-only rename on a file
        /// system that ignores casing, so the delete is dropped. Lookup failures are stored as
        /// errors and the event is kept.
        /// </summary>
        private bool RenameDeleteIsStillOnFileSysteMCaseInsensitive(Event.IReplicaEvent replicaEvent)
        {
            //check if we got a directory deleted that was renamed and still exists under different casing on the syncanchor - this is our windows windows ignore casing limitation
            if (replicaEvent.IsRenameCandidate && replicaEvent.EventType == ReplicaEventType.Deleted)
            {
                try
                {
                    if (tryExecute.Execute(() => filesystemActions.TryGetNode(replicaEvent.Path, out INodeInfo filesystemNode), replicaEvent))
                    {
                        //this case we messured that our assumption is right its a windows limitation with shortened paths
                        //BUT its true we got an windows casing deleted that is still on filesystem - ignore it and return true (node already exists) for further processing
                        //See issue LIB-1004 and "Windows NTFS ignores character cases"
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (IndexEventSaver.IndexSaveError indexSaveError)
                {
                    this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                }
                catch (TryExecute.ExecutionFailedException ex)
                {
                    if (ex.HasInfo)
                    {
                        this.OnNodeIndexError(ex.Info[0] as Event.IReplicaEvent);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the first event of each (path, event type) group and mutates its EventType. Since
        /// the key already includes the type, every item in a group shares one type, so the merge
        /// below keeps that type.
        /// </summary>
        private List<Event.IReplicaEvent> RemoveDoublePaths(List<Event.IReplicaEvent> replicaEvents)
        {
            var retVal = new List<Event.IReplicaEvent>();
            foreach (var grouped in replicaEvents.GroupBy(re => new { re.Path.Relative, re.EventType }))
            {
                ThrowWhenCancelled();
                if (grouped.Count() > 0)
                {
                    ReplicaEventType eventType = ReplicaEventType.Processed;
                    foreach (var item in grouped)
                    {
                        ThrowWhenCancelled();
                        switch (item.EventType)
                        {
                            case ReplicaEventType.Deleted:
                                eventType = ReplicaEventType.Deleted;
                                break;
                            case ReplicaEventType.Renamed:
                                eventType = ReplicaEventType.Renamed;
                                break;

                            case ReplicaEventType.Updated:
                                // A later Updated does not replace an earlier Renamed or Created.
                                if (eventType != ReplicaEventType.Renamed && eventType != ReplicaEventType.Created)
                                {
                                    eventType = ReplicaEventType.Updated;
                                }

                                break;
                            default:
                                if (eventType != ReplicaEventType.Renamed)
                                {
                                    eventType = item.EventType;
                                }
                                break;
                        }
                    }
                    var firstItem = grouped.First();
                    firstItem.EventType = eventType;
                    retVal.Add(firstItem);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Merges events per relative path. A later Created or Deleted wins. RenameDir wins unless
        /// Created or Rename is already chosen. Other types win unless Created is chosen. The first
        /// event is the starting choice.
        /// </summary>
        private List<INodeEvent> RemoveDoublePaths(List<INodeEvent> nodeEvents)
        {
            var retVal = new List<INodeEvent>();
            foreach (var grouped in nodeEvents.GroupBy(ne => ne.Node.Path.Relative))
            {
                ThrowWhenCancelled();
                if (grouped.Count() > 0)
                {
                    INodeEvent mainEvent = grouped.First();
                    foreach (var item in grouped)
                    {
                        ThrowWhenCancelled();
                        switch (item.EventType)
                        {
                            case EventType.Deleted:
                            case EventType.Created:
                                mainEvent = item;
                                break;

                            case EventType.RenameDir:
                                if (mainEvent.EventType == EventType.Created || mainEvent.EventType == EventType.Rename)
                                {
                                    // Inside a switch in a foreach, continue skips to the next
                                    // grouped item.
                                    continue;
                                }
                                else
                                {
                                    mainEvent = item;
                                    break;
                                }

                            default:
                                if (mainEvent.EventType != EventType.Created)
                                {
                                    mainEvent = item;
                                }
                                else
                                {
                                    break;
                                }

                                break;
                        }
                    }
                    retVal.Add(mainEvent);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Checks Parents for Rename Event and get childs out of archive
        /// </summary>
        /// <param name="nodeEvents"></param>
        /// <returns></returns>
        private List<INodeEvent> GetRenameEvents(List<INodeEvent> nodeEvents)
        {
            //Let's Collect all our created events related to childs that need to be updated
            List<INodeEvent> createdEvents = new List<INodeEvent>();

            //Get all events - if no events are there return the empty list
            if (nodeEvents.Count > 0)
            {
                //Get all directory events to get childs of it
                foreach (var nodeEvent in nodeEvents)
                {
                    ThrowWhenCancelled();
                    //First get all nodes under the given path and transform it to a tree
                    if (nodeEvent.Node.Type == NodeType.Directory)
                    {
                        try
                        {
                            tryExecute.Execute(() =>
                            {
                                //If we got a deleted event we have to check the archive if we got a new event we have to check filesystem as source for childs
                                if (nodeEvent.EventType != EventType.Deleted)
                                {
                                    //Get all childs from Filesystem
                                    createdEvents.AddRange(filesystemActions.GetChildNodeEvents(nodeEvent));
                                }
                                else
                                {
                                    //Get all childs from Archive
                                    createdEvents.AddRange(archive.GetChildNodeEvents(nodeEvent));
                                }
                            }, nodeEvent);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (IndexEventSaver.IndexSaveError indexSaveError)
                        {
                            this.OnNodeIndexErrors(indexSaveError.ErrorNodes);
                        }
                        catch (TryExecute.ExecutionFailedException ex)
                        {
                            if (ex.HasInfo)
                            {
                                this.OnNodeIndexError(ex.Info[0] as INodeEvent);
                            }
                            continue;
                        }
                    }
                }

                //We got some duplicates since we Index a folder and all Childs, so all childs are duplicates, remove them
                createdEvents = createdEvents.GroupBy(n => n.Node.Path.Relative).Select(g => g.First()).ToList();

                return createdEvents;
            }
            return createdEvents;
        }

        /// <summary>
        /// True when the node needs indexing. A node missing from both sides, and a delete for a
        /// node the archive does not know, are not changes. When it exists on both sides, the nodes
        /// are compared, and nodeChanged actually holds equality, so the negation yields changed. A
        /// node that exists only on disk, or only in the archive for a non-delete event, is a
        /// change.
        /// </summary>
        private bool NodeChanged(ReplicaEventType pEventType, bool pExistsOnFilesystem, INodeInfo pFilesystemNode, bool pExistsInArchive, INodeInfo pArchiveNode)
        {
            if (!pExistsOnFilesystem && !pExistsInArchive)
            {
                //Non existing anywhere - should not happen but ok
                return false;
            }
            else if (pExistsOnFilesystem && pExistsInArchive)
            {
                //Exists someswhere --> check if node has changed
                var nodeChanged = false;
                if (pFilesystemNode.Type == NodeType.File)
                {
                    //File
                    nodeChanged = (pFilesystemNode as IFileNode).Equals(pArchiveNode as IFileNode);
                }
                else
                {
                    //Directory
                    nodeChanged = pFilesystemNode.Equals(pArchiveNode);
                }
                //true --> not changed false changed so return inverse hm strange? nodeChanged == true equals to nodeNotChanged
                return !nodeChanged;
            }
            else if (!pExistsInArchive && pEventType == ReplicaEventType.Deleted)
            {
                //deleted but not existing in archive - nothing to do
                return false;
            }
            return true;
        }

        /// <summary>
        /// IsUpdating is cleared only when the status is no longer Indexing. A MinValue start time
        /// means nothing was scanned and the duration is not logged.
        /// </summary>
        private void CleanupAfterIndexing(DateTime startTime)
        {
            if (this.GetIndexStatus() != IndexStatus.Indexing)
            {
                this.IsUpdating = false;
            }

            if (startTime != DateTime.MinValue)
            {
                this.indexAndSyncLog.Info($"----- Finished indexing [{(DateTime.Now - startTime).TotalSeconds} seconds] -----");
            }
        }

        /// <summary>
        /// Caps how often TryExecute retries one path or event before it throws
        /// ExecutionFailedException; the failed node is then stored as an index error rather than
        /// stopping the whole scan.
        /// </summary>
        private static readonly int MAX_INDEX_FAILS_PER_PATH = 3;

        public enum IndexerStatus
        {
            NotIndexing,
            FullIndex,
            PathIndex,
            ReplicaIndex
        }
    }
}
