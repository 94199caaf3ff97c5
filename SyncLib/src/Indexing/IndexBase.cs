/*
 * Provides the shared indexing steps for workspace indexers. These cover marking the database as
 * updating and tracking its index status, recording which workspaces are indexing, and writing
 * node events into the client archive. IndexPaths walks the events in chunks, runs each through a
 * retrying executor, and yields the events that were indexed. Adds and updates go through a
 * batching saver that is flushed after the last event. When a save fails because the parent is
 * missing, the parent is read from the file system and saved first, recursively. Cancellation is
 * checked before each chunk and each event.
 */
using Sync.Replica;
using DaldeNor;
using SyncLib.Archive;
using SyncLib.Client.Replica;
using SyncLib.DB.Indexing;
using SyncLib.Index;
using Logging;
using Logging.Targets;
using Messaging.Enum;
using Sync.Node;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Messaging;
using Utils.Retry;

namespace SyncLib.Indexing
{
    abstract class IndexBase : Cancellable, ITokenCancelled
    {
        // instance identifier
        private const string CALLER = "IndexBase";

        // cancellation helpers
        private readonly CancellationTokenSource cancelSource;

        // max index fails per path
        protected static readonly int MAX_INDEX_FAILS_PER_PATH = 3;

        /// <summary>
        /// Static, so it is shared by all indexers in the process. Add and remove lock on the list
        /// itself, and other code touching it needs the same lock.
        /// </summary>
        public static List<string> IndexingWorkspaces { get; protected set; } = new List<string>();
        protected readonly string workspaceName;

        protected readonly IClientArchive archive;
        protected readonly IIndexErrors indexErrors;
        protected readonly LogGroup indexAndSyncLog;
        protected readonly IndexEventSaver archiveBatchSaver;

        // Database access service
        protected readonly IIndexDatabaseAccess databaseAccess;
        protected readonly IndexerStatusComponent indexerStatus;
        protected readonly IFileSystemActionsNew filesystemActions;

        // event handlers
        public event EventHandler IndexingStarted;
        public event EventHandler<IndexerCompletedEventArgs> IndexingCompleted;

        /// <summary>
        /// Init index base
        /// </summary>
        /// <param name="workspaceName"></param>
        /// <param name="indexAndSyncLog"></param>
        /// <param name="archive"></param>
        /// <param name="indexStatus"></param>
        /// <param name="indexErrors"></param>
        /// <param name="databaseAccess"></param>
        /// <param name="filesystemActions"></param>
        public IndexBase(string workspaceName, LogGroup indexAndSyncLog, IClientArchive archive, IndexerStatusComponent indexStatus,
            IIndexErrors indexErrors, IIndexDatabaseAccess databaseAccess, IFileSystemActionsNew filesystemActions)
        {
            this.archive = archive;
            this.indexErrors = indexErrors;
            this.indexerStatus = indexStatus;
            this.workspaceName = workspaceName;
            this.databaseAccess = databaseAccess;
            this.indexAndSyncLog = indexAndSyncLog;
            this.filesystemActions = filesystemActions;
            
            // Nodes added or updated through this saver are flushed by SaveToArchive at the end of
            // IndexPaths.
            archiveBatchSaver = new IndexEventSaver(archive, 2500);
        }

        #region [ Methods for indexing ]

        /// <summary>
        /// Raises IndexingStarted before logging and marking the database as updating, so handlers
        /// run before the flag is set.
        /// </summary>
        protected void SetupBeforeIndexing()
        {
            IndexingStarted?.Invoke(this, new EventArgs());
            indexAndSyncLog.Info("----- Start indexing -----");
            this.databaseAccess.IsUpdating = true;
        }

        /// <summary>
        /// Returns the status that was current before Indexing is set. The caller can then hand it
        /// back to FinishIndexing to restore it.
        /// </summary>
        protected IndexStatus StartIndexing(string path, out DateTimeOffset startTime)
        {
            startTime = DateTime.Now;
            databaseAccess.IsUpdating = true; // set indexing status

            var currentStatus = databaseAccess.GetIndexStatus();
            databaseAccess.SetIndexStatus(IndexStatus.Indexing);

            return currentStatus;
        }

        protected void FinishIndexing(string path, IndexStatus indexStatus, DateTimeOffset startTime)
        {
            // A default start time has MinValue as its DateTime, so the duration is logged only
            // for a real start. For example, a start at 10:00:00 with the finish at 10:00:05.5
            // logs 5.5 seconds.
            if (startTime.DateTime != DateTime.MinValue)
            {
                var time = (DateTime.Now - startTime.DateTime).TotalSeconds;
                indexAndSyncLog.Info($"----- Finished indexing [{time} seconds] -----");
            }

            databaseAccess.SetIndexStatus(indexStatus);
            // The status is read back after being set. IsUpdating stays true whenever the result
            // is still Indexing, for example when Indexing itself was the restored status.
            if (databaseAccess.GetIndexStatus() != IndexStatus.Indexing)
            {
                databaseAccess.IsUpdating = false;
            }
        }

        protected void AddIndexerToIndexingWorkspaces()
        {
            // The Contains check keeps one entry per workspace name, even if indexing is started
            // twice.
            lock (IndexingWorkspaces)
                if (!IndexingWorkspaces.Contains(this.workspaceName))
                {
                    IndexingWorkspaces.Add(this.workspaceName);
                }
        }

        protected void RemoveIndexerFromIndexingWorkspaces()
        {
            lock (IndexingWorkspaces)
                if (IndexingWorkspaces.Contains(this.workspaceName))
                {
                    IndexingWorkspaces.Remove(this.workspaceName);
                }
        }
        #endregion

        #region [ Methods ]

        /// <summary>
        /// An iterator: nothing runs until the result is enumerated. The final SaveToArchive runs
        /// only when enumeration reaches the end.
        /// </summary>
        protected IEnumerable<INodeEvent> IndexPaths(List<INodeEvent> nodeEvents)
        {
            // Chunks of 10000 events. Cancellation is checked both per chunk and per event, so a
            // cancel is seen before the next event starts.
            var chunkedNodeEvents = nodeEvents.ChunkList(10000);
            foreach (var nodeChunk in chunkedNodeEvents)
            {
                ThrowWhenCancelled();
                foreach (var nodeEvent in nodeChunk)
                {
                    ThrowWhenCancelled();

                    bool indexResult = false;

                    try
                    {
                        // The event and the list are passed as info, so a failure exception can
                        // name the event: info[0] is read below.
                        indexResult = tryExecute.Execute(() => IndexNodeEvent(nodeEvent, nodeEvents), nodeEvent, nodeEvents);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (IndexEventSaver.IndexSaveError ex)
                    {
                        indexAndSyncLog.Info("Exception IndexPaths -> IndexNodeEvent [Path]: " + ex.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) + " [Message]: " + ex.ToString());
                        indexErrors.HandleNodeIndexErrors(ex.ErrorNodes);
                    }
                    catch (TryExecute.ExecutionFailedException ex)
                    {
                        var info = ex.Info;
                        var ne = info[0] as INodeEvent;
                        var path = (ne == null) ? "event was null" : ne.Node.Path.Relative;
                        indexAndSyncLog.Info("Exception IndexPaths -> IndexNodeEvent [Path] " + path + " [Message:] " + ex.ToString());
                        // The failing event is handed to indexErrors only when the exception
                        // carries info.
                        if (ex.HasInfo)
                        {
                            indexAndSyncLog.Info("----- Remove double paths -----");
                            indexErrors.HandleNodeIndexError(ne);
                        }
                    }

                    // Events that failed or returned false are left out of the results. Later
                    // events still run.
                    if (indexResult)
                    {
                        yield return nodeEvent;
                    }
                }
            }

            try
            {
                // Save any nodes remaining
                archiveBatchSaver.SaveToArchive();
            }
            catch (IndexEventSaver.IndexSaveError ex)
            {
                indexAndSyncLog.Info("Exception IndexPaths -> SaveToArchive [Path]: " + ex.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) + " [Message]: " + ex.ToString());
                indexErrors.HandleNodeIndexErrors(ex.ErrorNodes);
            }
        }

        private bool IndexNodeEvent(INodeEvent nodeEvent, List<INodeEvent> nodeEvents)
        {
            ThrowWhenCancelled();

            // Save/remove the node in the index
            try
            {
                // Deletions go straight to the archive. Adds and updates go through the batching
                // saver.
                if (nodeEvent.EventType == SyncLib.DB.EventType.Deleted)
                {
                    archive.RemoveNode(nodeEvent.Node);
                }
                else
                {
                    // An existing node, found either with its exact casing or by the plain lookup,
                    // is updated. Only a node found by neither lookup is added.
                    if (archive.TryGetNodeWithCasing(nodeEvent.Node.Path, out var _))
                    {
                        archiveBatchSaver.UpdateNode(nodeEvent.Node.Path, nodeEvent.Node);
                    }
                    else if (archive.TryGetNode(nodeEvent.Node.Path, out var duplicateNode))
                    {
                        archiveBatchSaver.UpdateNode(nodeEvent.Node.Path, nodeEvent.Node);
                    }
                    else
                    {
                        archiveBatchSaver.AddNode(nodeEvent.Node.Path, nodeEvent.Node);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a missing-parent error is recovered from. Any other exception returns
                // false, so the event is not yielded.
                if (ex is SyncException && (ex as SyncException).Code == ResponseCode.ParentNotFound)
                {
                    indexAndSyncLog.Error("[ParentNotFound] Exception occurred while trying to save node for path " + nodeEvent.Node.Path.Relative + ". " +
                        $"Will try to create and save node for parent path {nodeEvent.Node.Path.Parent}. \n --> {ex.Message}");

                    // When parent recovery succeeds, execution falls through and returns true.
                    if (!AddParentForNodeAndSave(nodeEvent, nodeEvents)) return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        
        private bool AddParentForNodeAndSave(INodeEvent nodeEvent, List<INodeEvent> nodeEvents)
        {
            // The parent is read from the file system. Recursion climbs the tree until a parent
            // saves or a parent is not found on disk.
            if (filesystemActions.TryGetNode(nodeEvent.Node.Path.Parent, out var parentNode))
            {
                // The parent is recorded as a Modify event, so it can be appended to the caller's
                // list after saving.
                INodeEvent parentNodeEvent = new NodeEvent(parentNode, SyncLib.DB.EventType.Modify, SyncLib.DB.SyncPathType.Model);
                try
                {
                    archiveBatchSaver.AddNode(parentNode.Path, parentNode); // add or edit
                }
                catch (Exception ex)
                {
                    if (ex is SyncException && (ex as SyncException).Code == ResponseCode.ParentNotFound)
                    {
                        if (!AddParentForNodeAndSave(parentNodeEvent, nodeEvents)) return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                // The parent event is appended to the caller's list, then the child is queued
                // again now that its parent exists.
                nodeEvents.Add(parentNodeEvent);
                archiveBatchSaver.AddNode(nodeEvent.Node.Path, nodeEvent.Node);
            }
            else
            {
                // When the parent is not on disk, the event is dropped from the list and true is
                // returned, so IndexPaths still yields it.
                nodeEvents.Remove(nodeEvent);
            }
            return true;
        }
        #endregion

        #region [ Cancel ]
        // cancellation token for tasks
        private CancellationToken cancelToken = CancellationToken.None;

        protected readonly TryExecute tryExecute = new TryExecute(MAX_INDEX_FAILS_PER_PATH);

        public void SetToken(CancellationToken token)
        {
            cancelToken = token;
        }

        /// <summary>
        /// On cancel, this starts Cancel on another task, then throws at once so the current
        /// indexing loop stops.
        /// </summary>
        public void ThrowWhenCancelled()
        {
            if (cancelToken.IsCancellationRequested)
            {
                Task.Run(() => Cancel(new CancellationInfo(CALLER, "Indexer cancellation token triggered")), cancelToken);
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Confirms at once, because this class holds nothing to tear down.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            confirmCancel.Confirm();
        }

        #endregion

        protected void InvodeIndexingCompleted(object sender, IndexerCompletedEventArgs e)
        {
            // Does nothing if no handler is subscribed.
            this.IndexingCompleted?.Invoke(sender, e);
        }

    }
}
