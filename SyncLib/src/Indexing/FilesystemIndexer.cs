/*
 * Turns a batch of filesystem watcher events into indexed node events and passes the result to
 * replica change handling. IndexFilesystemEvents refuses to start unless the indexer is idle,
 * collapses repeated watcher events, converts each one into a node event by comparing the
 * filesystem with the archive, adds child events for directories, collapses per path again and
 * indexes deletes first. The indexer status and the workspace registration are shared state: both
 * are set at the start, and for every call past the idle check the finally block raises a
 * completion event, deregisters and resets the status.
 */
using IO;
using IO.filesystem.Watcher;
using Logging;
using DaldeNor;
using Sync.Archive;
using Sync.Node;
using Sync.Replica;
using SyncLib.Archive;
using SyncLib.Client.Replica;
using SyncLib.Index;
using SyncLib.Indexing;
using System;
using Utils.Retry;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SyncLib.Indexing
{
    /// <summary>
    /// Indexer for watcher-reported changes; it inherits the archive, filesystem actions, retry
    /// helper, error store, status and log from IndexBase.
    /// </summary>
    class FilesystemIndexer : IndexBase
    {
        #region Fields

        /// <summary>
        /// Receives the indexed events after a batch; it may be null, in which case the
        /// null-conditional call at the hand-off yields no events.
        /// </summary>
        private readonly IClientReplicaChanges replicaChanges;

        #endregion

        public FilesystemIndexer(string workspaceName, LogGroup indexAndSyncLog, IClientArchive archive, IndexerStatusComponent indexStatus, IIndexErrors indexErrors, IIndexDatabaseAccess databaseAccess, IClientReplicaChanges replicaChanges, IFileSystemActionsNew filesystemActions)
            : base(workspaceName, indexAndSyncLog, archive, indexStatus, indexErrors, databaseAccess, filesystemActions)
        {
            this.replicaChanges = replicaChanges;
        }

        #region Methods

        /// <summary>
        /// Returns true only when replica change handling produced at least one event; it returns
        /// false when the indexer is busy, when cancelled, on any exception, or when nothing was
        /// indexed.
        /// </summary>
        public bool IndexFilesystemEvents(IEnumerable<IFilesystemEvent> filesystemEvents)
        {
            // Stays true unless a catch block runs, and selects the failed or success completion
            // event in the finally block.
            bool indexingSucessfull = true;
            // Overwritten by StartIndexing; this value only reaches FinishIndexing if an exception
            // is thrown before StartIndexing runs.
            DateTimeOffset indexStartTimestamp = DateTimeOffset.UtcNow;
            List<DB.Models.Event> events = new List<DB.Models.Event>();

            // Joins the relative paths for logging and status: ["a","b"] gives " a, b ", and a
            // third "c" wraps that again as "  a, b , c ". An empty batch becomes a single empty
            // string, so Aggregate returns "" instead of throwing.
            string filesystemEventPath = filesystemEvents
                .Select(p => p.Path.Relative)
                .DefaultIfEmpty(string.Empty)
                .Aggregate((p1, p2) => " " + p1 + ", " + p2 + " ");

            // This check sits outside the try, so a busy indexer returns false without touching
            // the status, the workspace registration or the completion event.
            if (indexerStatus.Status != IndexerStatus.NotIndexing)
                return false;

            try
            {
                // A cancellation here is caught below, and the finally block still resets the
                // status set on the next line.
                ThrowWhenCancelled();

                // Any other call now returns false at the idle check until the finally block sets
                // NotIndexing again.
                indexerStatus.Status = IndexerStatus.FilesystemIndex;

                indexAndSyncLog.Info("----- Start path index -----");
                AddIndexerToIndexingWorkspaces();
                // A batch of watched changes leaves the workspace's index as complete as it found it (a reset index stays
                // to be rebuilt).
                var statusBefore = StartIndexing(filesystemEventPath, out indexStartTimestamp);

                indexAndSyncLog.Info("----- Remove double paths -----");
                // Materialised once, then grouped by path and event type; paths for which
                // IsSpecialPath returns true are dropped.
                filesystemEvents = RemoveDoubleAndSpecialPaths(filesystemEvents.ToList());

                indexAndSyncLog.Info("----- Get changed paths -----");
                List<INodeEvent> nodeEvents = CreateNodeEventsFromFilesystemEvents(filesystemEvents);

                indexAndSyncLog.Info("----- Get changes from rename -----");
                // GetRenameEvents builds its own list while reading nodeEvents, so the list is
                // only extended after that loop has finished.
                nodeEvents.AddRange(GetRenameEvents(nodeEvents));

                indexAndSyncLog.Info("----- Remove double paths -----");
                // A second collapse is needed because child events from directories can repeat
                // paths that the watcher already reported.
                nodeEvents = RemoveDoublePaths(nodeEvents);

                if (nodeEvents.Count > 0)
                {
                    // OrderByDescending on a bool puts deletes first, ThenBy on a bool puts files
                    // before directories, and then shorter paths come first. For example, a delete
                    // of "a/b.txt" precedes a change to "a", and among changes "a" precedes "a/b".
                    nodeEvents = nodeEvents
                        .OrderByDescending(ne => ne.EventType == SyncLib.DB.EventType.Deleted)
                        .ThenBy(ne => ne.Node.Type == IO.NodeType.Directory)
                        .ThenBy(ne => ne.Node.Path.Relative.Length)
                        .ToList();

                    SetupBeforeIndexing();
                    // ToList makes the whole indexing pass run here, before FinishIndexing records
                    // the status saved by StartIndexing.
                    var indexedEvents = IndexPaths(nodeEvents).ToList();
                    FinishIndexing(filesystemEventPath, statusBefore, indexStartTimestamp);

                    //***************************************************
                    // Iteration ready to sync
                    //***************************************************
                    indexAndSyncLog.Info("----- Create events from new indexed paths -----");

                    // Result blocks this thread until HandleEvents returns; any exception it
                    // throws arrives wrapped in an AggregateException and is handled by the
                    // general catch below.
                    var queryThread = Task.Run<IEnumerable<SyncLib.DB.Models.Event>>(() => replicaChanges?.HandleEvents(indexedEvents));
                    events.AddRange(queryThread.Result);
                    indexAndSyncLog.Info("----- Finish indexing -----");
                }
                else
                {
                    indexAndSyncLog.Info("----- Stop path index no paths to index -----");
                    // With nothing to index, the index status saved by StartIndexing is restored
                    // unchanged.
                    FinishIndexing(filesystemEventPath, statusBefore, indexStartTimestamp);
                }
                // Only events returned by replica change handling count; indexing that produced no
                // events still returns false.
                return (events.Count > 0);
            }
            catch (System.OperationCanceledException)
            {
                indexingSucessfull = false;
                indexAndSyncLog.Error("----- Operation cancelled fs path index -----");
                // Cancellation marks the index Incomplete, so a later full index knows it has to
                // rebuild.
                FinishIndexing(filesystemEventPath, DB.Indexing.IndexStatus.Incomplete, indexStartTimestamp);
                return false;
            }
            catch (Exception ex)
            {
                indexingSucessfull = false;
                indexAndSyncLog.Error("----- Fatal error during fs path index -----", ex);
                // Any other failure also marks the index Incomplete. The completion event is still
                // raised in the finally block.
                FinishIndexing(filesystemEventPath, DB.Indexing.IndexStatus.Incomplete, indexStartTimestamp);
                return false;
            }
            finally
            {
                // Recorded node errors take priority: even a run that succeeded is finished a
                // second time as Incomplete and reported as failed. All three branches report
                // IndexType.Recover.
                if (!indexErrors.CheckNoIndexErrors())
                {
                    indexAndSyncLog.Error("RunIndexReplicEvents->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");
                    FinishIndexing(filesystemEventPath, DB.Indexing.IndexStatus.Incomplete, indexStartTimestamp);
                    InvodeIndexingCompleted(this, IndexerCompletedEventArgs.FailedArgs(DB.Indexing.IndexType.Recover));
                }
                else if (!indexingSucessfull)
                {
                    InvodeIndexingCompleted(this, IndexerCompletedEventArgs.FailedArgs(DB.Indexing.IndexType.Recover));
                }
                else
                {
                    InvodeIndexingCompleted(this, IndexerCompletedEventArgs.SuccessArgs(DB.Indexing.IndexType.Recover));
                }
                // Runs on every path after the busy check, so the workspace is
                // deregistered and the status returns to NotIndexing.
                RemoveIndexerFromIndexingWorkspaces();
                // Set last, so no new batch can start before the completion event has been raised
                // and the workspace deregistered.
                indexerStatus.Status = IndexerStatus.NotIndexing;
            }
        }
        
        #region Node Events From Filesystem

        /// <summary>
        /// Builds one node event per watcher event that names a path. Rename-candidate deletes
        /// whose path still exists are skipped. For each remaining event the filesystem node is
        /// looked up through the retry helper, and the archive node is looked up with its stored
        /// casing. Events whose lookup fails are recorded as node errors and skipped. NodeChanged
        /// then decides whether anything differs from the archive.
        /// </summary>
        private List<INodeEvent> CreateNodeEventsFromFilesystemEvents(IEnumerable<IFilesystemEvent> filesystemEvents)
        {
            List<INodeEvent> eventNodes = new List<INodeEvent>();

            foreach (IFilesystemEvent filesystemEvent in filesystemEvents)
            {
                ThrowWhenCancelled();
                if (!string.IsNullOrEmpty(filesystemEvent.Path.Relative) || !string.IsNullOrEmpty(filesystemEvent.Path.Absolute))
                {
                    // Skips a rename-candidate delete whose path is still found on disk, so that a
                    // case-only rename is not indexed as a delete.
                    if (!RenameDeleteIsStillOnFileSysteMCaseInsensitive(filesystemEvent))
                    {
                        //--Check Node on FS and get path with correct case--
                        INodeInfo filesystemNode = null;
                        bool foundNodeOnFileSystem;
                        bool caseInsensitiveFound;
                        INodeInfo archiveNodeWithCorrectCase;

                        try
                        {
                            // The lambda writes into the captured filesystemNode, which stays null
                            // when the node is not found.
                            foundNodeOnFileSystem = tryExecute.Execute<bool>(() => filesystemActions.TryGetNode(filesystemEvent.Path, out filesystemNode), filesystemEvent);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (IndexEventSaver.IndexSaveError e)
                        {
                            indexAndSyncLog.Info("Exception CreateNodeEventsFromFilesystemEvents -> TryGetNode [Path]: " + e.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) + " [Message]: " + e.ToString());
                            indexErrors.HandleNodeIndexErrors(e.ErrorNodes);
                            continue;
                        }
                        catch (TryExecute.ExecutionFailedException e)
                        {
                            // When the first info item is not an INodeInfo, "event was null" is
                            // logged in place of a path.
                            INodeInfo ni = e.Info[0] as INodeInfo;
                            string errorNode = (ni == null) ? "event was null" : ni.Path.Relative;
                            indexAndSyncLog.Info("Exception CreateNodeEventsFromFilesystemEvents -> TryGetNode [Path] " + errorNode + " [Message:] " + e.ToString());
                            if (e.HasInfo)
                                indexErrors.HandleNodeIndexError(ni);
                            continue;
                        }

                        // Looked up whatever the filesystem result was, so that a deleted node can
                        // still be described from the archive.
                        caseInsensitiveFound = archive.TryGetNodeWithCasing(filesystemEvent.Path, out archiveNodeWithCorrectCase);

                        if (NodeChanged(filesystemEvent.EventType, foundNodeOnFileSystem, filesystemNode, caseInsensitiveFound, archiveNodeWithCorrectCase))
                        {
                            // When a node exists in both places, a create or rename-to becomes a
                            // plain change. For example, a ChangeAndCreated event for a file the
                            // archive already holds, but with different content, is indexed as
                            // Change.
                            if (foundNodeOnFileSystem && caseInsensitiveFound)
                                if (filesystemEvent.EventType == FilesystemEventType.ChangeAndCreated || filesystemEvent.EventType == FilesystemEventType.RenamedToThis)
                                    filesystemEvent.EventType = FilesystemEventType.Changed;

                            try
                            {
                                // Exceptions are swallowed, so an event whose relevant node is
                                // null is dropped without being recorded as an error.
                                eventNodes.Add(ConstructNodeEvent(filesystemEvent, filesystemNode, archiveNodeWithCorrectCase));
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            return eventNodes;
        }

        /// <summary>
        /// Returns true only for a rename-candidate Deleted or RenamedFromThis event whose path
        /// TryGetNode still finds. A failed lookup is recorded as a node error and returns false,
        /// so the event goes on to be processed.
        /// </summary>
        private bool RenameDeleteIsStillOnFileSysteMCaseInsensitive(IFilesystemEvent filesystemEvent)
        {
            if (filesystemEvent.IsRenameCandidate)
                if (filesystemEvent.EventType == FilesystemEventType.Deleted || filesystemEvent.EventType == FilesystemEventType.RenamedFromThis)
                {
                    try
                    {
                        return tryExecute.Execute<bool>(() => { INodeInfo dummy; return filesystemActions.TryGetNode(filesystemEvent.Path, out dummy); }, filesystemEvent);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (IndexEventSaver.IndexSaveError e)
                    {
                        indexAndSyncLog.Info("Exception RenameDeleteIsStillOnFileSysteMCaseInsensitive -> TryGetNode [Path]: " + e.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) + " [Message]: " + e.ToString());
                        indexErrors.HandleNodeIndexErrors(e.ErrorNodes);
                    }
                    catch (TryExecute.ExecutionFailedException e)
                    {
                        INodeInfo ni = e.Info[0] as INodeInfo;
                        string errorNode = (ni == null) ? "event was null" : ni.Path.Relative;
                        indexAndSyncLog.Info("Exception RenameDeleteIsStillOnFileSysteMCaseInsensitive -> TryGetNode [Path] " + errorNode + " [Message:] " + e.ToString());
                        if (e.HasInfo)
                            indexErrors.HandleNodeIndexError(ni);
                    }
                }
            return false;
        }

        #region Remove double paths

        /// <summary>
        /// Keeps one event per relative path, compared case-sensitively, starting from the first
        /// event of each group. Deleted or Change always replaces the kept event. Rename replaces
        /// it unless it is a Change or Move, and any other type replaces it unless it is a Change.
        /// For example, [Move, Rename] keeps Move, [Rename, Move] keeps Move, and [Change, Deleted]
        /// keeps Deleted.
        /// </summary>
        private List<INodeEvent> RemoveDoublePaths(List<INodeEvent> nodeEvents)
        {
            List<INodeEvent> distinctPaths = new List<INodeEvent>();
            IEnumerable<IGrouping<string, INodeEvent>> groupByPath = (from ne in nodeEvents
                                                                      group ne by ne.Node.Path.Relative);
            foreach (IGrouping<string, INodeEvent> eventPath in groupByPath)
            {
                ThrowWhenCancelled();

                if (eventPath.Count() > 0)
                {
                    INodeEvent newEvent = eventPath.First();
                    foreach (INodeEvent singlePath in eventPath)
                    {
                        ThrowWhenCancelled();

                        switch (singlePath.EventType)
                        {
                            case SyncLib.DB.EventType.Deleted:
                            case SyncLib.DB.EventType.Change:
                                newEvent = singlePath;
                                break;
                            case SyncLib.DB.EventType.Rename:
                                if (newEvent.EventType == SyncLib.DB.EventType.Change || newEvent.EventType == SyncLib.DB.EventType.Move)
                                    break;
                                newEvent = singlePath;
                                break;
                            default:
                                if (newEvent.EventType != SyncLib.DB.EventType.Change)
                                {
                                    newEvent = singlePath;
                                }
                                break;
                        }
                    }
                    distinctPaths.Add(newEvent);
                }
            }
            return distinctPaths;
        }

        /// <summary>
        /// Groups by relative path together with event type; Tuple compares its parts by value, so
        /// equal paths with equal types form one group. Every event in a group has the same type,
        /// so each group reduces to its first event with that type. Groups whose path is special
        /// are dropped.
        /// </summary>
        private List<IFilesystemEvent> RemoveDoubleAndSpecialPaths(List<IFilesystemEvent> filesystemEvent)
        {
            List<IFilesystemEvent> distinctPaths = new List<IFilesystemEvent>();
            IEnumerable<IGrouping<Tuple<string, FilesystemEventType>, IFilesystemEvent>> groupByPath = (from re in filesystemEvent
                                                                                                        group re by new Tuple<string, FilesystemEventType>(re.Path.Relative, re.EventType));
            foreach (IGrouping<Tuple<string, FilesystemEventType>, IFilesystemEvent> eventPath in groupByPath)
            {
                ThrowWhenCancelled();

                //--Remove special paths (ignore and compare paths)--
                if (eventPath.Count() > 0)
                    if (!eventPath.First().Path.IsSpecialPath())
                    {
                        //--Remove double paths (workaround FileSystemWatcher triggers multiple events for same file)--
                        FilesystemEventType eventType = FilesystemEventType.Invalidated;
                        foreach (IFilesystemEvent singlePath in eventPath)
                        {
                            ThrowWhenCancelled();
                            switch (singlePath.EventType)
                            {
                                case FilesystemEventType.Deleted:
                                    eventType = FilesystemEventType.Deleted;
                                    break;
                                case FilesystemEventType.ChangeAndCreated:
                                    eventType = FilesystemEventType.ChangeAndCreated;
                                    break;
                                default:
                                    if (eventType != FilesystemEventType.ChangeAndCreated)
                                        eventType = singlePath.EventType;
                                    break;
                            }
                        }
                        IFilesystemEvent newFilesystemEvent = eventPath.First();
                        // Writes the type onto the first event object itself rather than onto a
                        // new event.
                        newFilesystemEvent.EventType = eventType;
                        distinctPaths.Add(newFilesystemEvent);
                    }
            }
            return distinctPaths;
        }

        #endregion

        /// <summary>
        /// Get child nodeEvents for directory nodeEvents: from the archive for deletes, otherwise from the filesystem.
        /// </summary>
        private List<INodeEvent> GetRenameEvents(List<INodeEvent> nodeEvents)
        {
            // Failures are recorded per directory, and the loop then moves on to the next
            // directory event.
            List<INodeEvent> createdEvents = new List<INodeEvent>();
            // An empty input returns the empty list without any lookups.
            if (nodeEvents.Count > 0)
            {
                foreach (INodeEvent nodeEvent in nodeEvents)
                {
                    ThrowWhenCancelled();
                    if (nodeEvent.Node.Type == IO.NodeType.Directory)
                    {
                        try
                        {
                            tryExecute.Execute(() =>
                            {
                                // if the node event is not a delete -> get child nodeEvents from the filesystem
                                if (nodeEvent.EventType != SyncLib.DB.EventType.Deleted)
                                    createdEvents.AddRange(filesystemActions.GetChildNodeEvents(nodeEvent));
                                else // This is a delete -> get child nodeEvents from the archive
                                    createdEvents.AddRange(archive.GetChildNodeEvents(nodeEvent));
                            }, nodeEvent);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (IndexEventSaver.IndexSaveError e)
                        {
                            indexAndSyncLog.Info("Exception GetRenameEvents -> AddRange [Path]: " + e.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) + " [Message]: " + e.ToString());
                            indexErrors.HandleNodeIndexErrors(e.ErrorNodes);
                        }
                        catch (TryExecute.ExecutionFailedException e)
                        {
                            INodeEvent ni = e.Info[0] as INodeEvent;
                            string errorNode = (ni == null) ? "event was null" : ni.Node.Path.Relative;
                            indexAndSyncLog.Info("Exception GetRenameEvents -> AddRange [Path] " + errorNode + " [Message:] " + e.ToString());
                            if (e.HasInfo)
                                indexErrors.HandleNodeIndexError(ni);
                        }
                    }
                }
                // remove duplicates
                createdEvents = (from n in createdEvents group n by n.Node.Path.Relative into g select g.First()).ToList();
                return createdEvents;
            }
            else
            {
                return createdEvents;
            }
        }

        /// <summary>
        /// Neither present gives false. Both present gives true only when the nodes differ,
        /// comparing files through IFileNode equality and directories through the node's own
        /// Equals. Present only in the archive gives true, so the removal is indexed. Present only
        /// on the filesystem gives true, unless the event is Deleted or RenamedFromThis.
        /// </summary>
        private bool NodeChanged(FilesystemEventType eventType, bool existsOnFilesystem, INodeInfo filesystemNode, bool existsInArchive, INodeInfo archiveNode)
        {
            if (!existsOnFilesystem && !existsInArchive)
                return false;
            if (existsOnFilesystem && existsInArchive)
            {
                bool publishedWithFilesystem = false;
                if (filesystemNode.Type == IO.NodeType.File)
                    publishedWithFilesystem = (filesystemNode as IO.IFileNode).Equals((archiveNode as IO.IFileNode));
                else publishedWithFilesystem = filesystemNode.Equals(archiveNode);
                return !publishedWithFilesystem;
            }
            if (!existsInArchive)
            {
                if (eventType == FilesystemEventType.Deleted || eventType == FilesystemEventType.RenamedFromThis)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a NodeEvent from an filesystem event. For Rename and Delete events, the path is set from the Archive/Publication to handle the case correctly.
        /// </summary>
        private INodeEvent ConstructNodeEvent(IFilesystemEvent filesystemEvent, INodeInfo filesystemNode, INodeInfo archiveNode)
        {
            // a rename candidate whose node no longer exists on the filesystem is handled as a delete
            if (filesystemEvent.EventType == FilesystemEventType.ChangeAndCreated || filesystemEvent.EventType == FilesystemEventType.RenamedToThis)
                if (filesystemEvent.IsRenameCandidate && !filesystemActions.NodeExists(filesystemEvent.Path))
                    filesystemEvent.EventType = FilesystemEventType.Deleted;

            // Deleted and RenamedFromThis use the archive node, because the file is gone and the
            // archive holds the stored casing. Every other type uses the node read from disk. This
            // runs after the rename-candidate conversion above, so a converted delete also uses
            // the archive node.
            INodeInfo relevantNode = ((filesystemEvent.EventType == FilesystemEventType.Deleted ||
                filesystemEvent.EventType == FilesystemEventType.RenamedFromThis)
                ? archiveNode : filesystemNode);

            // Caught and ignored by the caller, so this event is dropped from the batch.
            if (relevantNode == null)
                throw new Exception("Relevant Node for FS event is null - can happen when node is quickly deleted and created again.");

            // Invalidated events stay Change and are flagged for syncing to the archive, as are
            // directory moves and renames.
            DB.EventType nodeType = DB.EventType.Change;
            bool isSyncingToArchive = false;
            if (filesystemEvent.EventType == FilesystemEventType.Invalidated)
            {
                isSyncingToArchive = true;
            }
            else
            {
                nodeType = FilesystemEventTypeConverter.Convert(filesystemEvent.EventType);

                if (relevantNode.Type == IO.NodeType.Directory)
                    if (nodeType == DB.EventType.Move || nodeType == DB.EventType.Rename)
                        isSyncingToArchive = true;
            }
            // Every event built here uses SyncPathType.Root and carries the rename-candidate flag
            // from the watcher event.
            return new NodeEvent(relevantNode, nodeType, DB.SyncPathType.Root, filesystemEvent.IsRenameCandidate, isSyncingToArchive);
        }

        #endregion

        #endregion
    }
}
