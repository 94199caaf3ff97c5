using SyncLib.Index;
using Ignores;
using IO;
using IO.Path;
using Logging;
using static Utils.Retry.TryExecute;
using Sync.Archive;
using Sync.Node;
using Sync.Replica;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyncLib.Indexing
{
    /// <summary>
    /// Indexer implementation for (a part of) the IO Tree under a specified path.
    /// </summary>
    internal class PathIndexer : IndexBase
    {
        protected readonly IIndexInfo indexInfo;

        private readonly IIgnoreFilter ignoreFilter;
        private readonly IPathFactory pathfactory;

        /// <summary>
        /// Indexer implementation for a part of the IO Tree under a specified path
        /// </summary>
        /// <param name="workspaceName">workspace name</param>
        /// <param name="indexInfo"></param>
        /// <param name="indexAndSyncLog"></param>
        /// <param name="ignoreFilter"></param>
        /// <param name="archive"></param>
        /// <param name="indexStatus"></param>
        /// <param name="indexErrors"></param>
        /// <param name="pathfactory"></param>
        /// <param name="databaseAccess"></param>
        /// <param name="filesystemActions"></param>
        public PathIndexer(
            string workspaceName,
            IIndexInfo indexInfo,
            LogGroup indexAndSyncLog,
            IIgnoreFilter ignoreFilter,
            Archive.IClientArchive archive,
            IndexerStatusComponent indexStatus,
            IIndexErrors indexErrors,
            IPathFactory pathfactory,
            IIndexDatabaseAccess databaseAccess,
            IFileSystemActionsNew filesystemActions)
            : base(workspaceName, indexAndSyncLog, archive, indexStatus, indexErrors, databaseAccess, filesystemActions)
        {
            this.indexInfo = indexInfo;
            this.ignoreFilter = ignoreFilter;
            this.pathfactory = pathfactory;
        }

        /// <summary>
        /// indexes the specified path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IndexPath(IPath path)
        {
            /*
             * When the path does not exist the first existing node is taken
             * 
             * Indexing - index
             * All existing nodes will be clone to archive
             * They are clone to archive whether they were existing in the archive or not 
             */

            bool cancelled = false;

            DateTimeOffset startTime = DateTimeOffset.UtcNow;

            // Only one scan runs per status component at a time. A busy indexer returns false
            // straight away, before the try block, so the running scan keeps its status.
            if (indexerStatus.Status != IndexerStatus.NotIndexing)
                return false;

            try
            {
                ThrowWhenCancelled();

                indexerStatus.Status = IndexerStatus.PathIndex;


                indexAndSyncLog.Info("----- Start indexing one path -----");

                AddIndexerToIndexingWorkspaces();

                // startTime is set again here, so the finish record uses the time the scan really
                // started, not the time of the call.
                var statusBefore = StartIndexing(path.Relative, out startTime); // restored at the end: a path index completes no reset index

                //When the path does not exist the first existing node is taken
                //When the path exist this gets the node from the file system
                //Gets the node from the in path specified
                INodeInfo nodeInfo;
                // The bool result is ignored here. A null node means that no ancestor up to the
                // root could be read.
                CheckForFirstExistingNode(path, out nodeInfo);
                if (nodeInfo != null)
                {
                    indexAndSyncLog.Info("----- Clear path in archive -----");

                    // The path to index is not in sync with the archive so it has to be cleared
                    // Archive should also not have the children listed to the file path to index
                    //  No matter of the nodes still exist
                    archive.RemoveNode(nodeInfo);

                    SetupBeforeIndexing();
                    IndexBaseNode(nodeInfo);

                    FinishIndexing(path.Relative, statusBefore, startTime);
                }
                else
                {
                    indexAndSyncLog.Info("----- Stop one path index no path to index -----");

                    FinishIndexing(path.Relative, statusBefore, startTime);
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                cancelled = true;

                indexAndSyncLog.Error("----- Operation cancelled indexing one path -----");

                FinishIndexing(path.Relative, SyncLib.DB.Indexing.IndexStatus.Incomplete, startTime);

                return false;
            }
            catch (Exception ex)
            {
                indexAndSyncLog.Error("----- Fatal error during indexing one path -----", ex);

                FinishIndexing(path.Relative, SyncLib.DB.Indexing.IndexStatus.Incomplete, startTime);

                return false;
            }
            finally
            {
                // Recorded node errors override a successful run. The status is written a second
                // time as incomplete and a failure event is raised, even after a complete finish.
                if (indexErrors.CheckNoIndexErrors() == false)
                {
                    indexAndSyncLog.Error(
                        "RunIndexPath->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    FinishIndexing(path.Relative, SyncLib.DB.Indexing.IndexStatus.Incomplete, startTime);

                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.FailedArgs(SyncLib.DB.Indexing.IndexType.path));
                }
                else if (cancelled == false)
                {
                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.SuccessArgs(SyncLib.DB.Indexing.IndexType.path));
                }
                else
                {
                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.FailedArgs(SyncLib.DB.Indexing.IndexType.path));
                }

                // Workspace deregistration and the status reset must stay last, so that a new scan
                // cannot start while the completion handlers are still running.
                RemoveIndexerFromIndexingWorkspaces();

                indexerStatus.Status = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// indexes the specified paths and the child paths of those paths.
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public bool IndexPaths(IEnumerable<IPath> paths)
        {
            /*
             * When the path does not exist the first existing node is taken
             * 
             * Indexing - index
             * All existing nodes will be clone to archive
             * They are clone to archive whether they were existing in the archive or not 
             */

            bool cancelled = false;

            DateTimeOffset startTime = DateTimeOffset.UtcNow;

            // Aggregate without a seed would throw on an empty sequence, so an empty paths list
            // gives an empty string.
            // Each fold wraps the running text again, so "a", "b", "c" gives "  a, b , c ".
            string relativepaths = paths.Any() ? paths.Select(p => p.Relative).Aggregate((p1, p2) => " " + p1 + ", " + p2 + " ") : string.Empty;

            if (indexerStatus.Status != IndexerStatus.NotIndexing)
                return false;

            try
            {
                ThrowWhenCancelled();

                indexerStatus.Status = IndexerStatus.PathIndex;


                indexAndSyncLog.Info("----- Start indexing one path -----");

                AddIndexerToIndexingWorkspaces();

                var statusBefore = StartIndexing(relativepaths, out startTime); // restored at the end: a path index completes no reset index

                List<INodeInfo> nodeInfos = new List<INodeInfo>();
                var pathsToFind = paths.ToList();
                // Paths that failed earlier under the retryPath solution are appended to this run.
                // They are removed from the index info at once, before indexing starts, so a path
                // that fails again has to be recorded anew by the error handlers.
                pathsToFind.AddRange(GetRetryIndexPaths());
                RemoveRetryIndexPaths();

                foreach (var path in pathsToFind)
                {
                    ThrowWhenCancelled();

                    INodeInfo nodeInfo;
                    // A path that is gone is replaced by its nearest existing ancestor, so several
                    // requested paths can resolve to the same node and be indexed more than once.
                    if (CheckForFirstExistingNode(path, out nodeInfo))
                    {
                        nodeInfos.Add(nodeInfo);
                    }
                }

                // Ignore filtering runs on the resolved nodes rather than the requested paths, so
                // an ancestor that stands in for a missing path is itself checked against the
                // ignore rules.
                nodeInfos = FilterIgnoredNodeInfos(nodeInfos);

                if (nodeInfos.Count == 0)
                {
                    indexAndSyncLog.Info("----- Stop one path index no path to index -----");
                    FinishIndexing(relativepaths, statusBefore, startTime);
                }
                else
                {
                    indexAndSyncLog.Info("----- Clear path in archive -----");

                    // The path to index is not in sync with the archive so it has to be cleared
                    // Archive should also not have the children listed to the file path to index
                    //  No matter of the nodes still exist
                    archive.RemoveNodes(nodeInfos);

                    SetupBeforeIndexing();
                    // Each base node gets its own tryExecute call and batch save, so a failure in
                    // one node is recorded and the loop goes on with the next.
                    nodeInfos.ForEach(node => {
                        IndexBaseNode(node);
                    });

                    FinishIndexing(relativepaths, statusBefore, startTime);
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                cancelled = true;

                indexAndSyncLog.Error("----- Operation cancelled indexing paths -----");

                FinishIndexing(relativepaths, SyncLib.DB.Indexing.IndexStatus.Incomplete, startTime);

                return false;
            }
            catch (Exception ex)
            {
                indexAndSyncLog.Error("----- Fatal error during indexing paths -----", ex);

                FinishIndexing(relativepaths, SyncLib.DB.Indexing.IndexStatus.Incomplete, startTime);

                return false;
            }
            finally
            {
                if (indexErrors.CheckNoIndexErrors() == false)
                {
                    indexAndSyncLog.Error(
                        "RunIndexPaths->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    FinishIndexing(relativepaths, SyncLib.DB.Indexing.IndexStatus.Incomplete, startTime);

                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.FailedArgs(SyncLib.DB.Indexing.IndexType.path));
                }
                else if (cancelled == false)
                {
                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.SuccessArgs(SyncLib.DB.Indexing.IndexType.path));
                }
                else
                {
                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.FailedArgs(SyncLib.DB.Indexing.IndexType.path));
                }

                RemoveIndexerFromIndexingWorkspaces();

                indexerStatus.Status = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// recursively iterates over all nodes under the node and syncs with the child node in the archive
        /// </summary>
        /// <param name="nodeInfo"></param>
        protected void RecursiveIndex(INodeInfo nodeInfo)
        {
            try
            {
                // tryExecute may retry the whole subtree walk. When it gives up it throws
                // ExecutionFailedException, whose first Info item is the node that was passed in.
                tryExecute.Execute(() =>
                {
                    RecursiveIndexForNode(nodeInfo);
                },
                nodeInfo);

                // The batched archive changes are written only after the walk finishes, so a
                // failure during the walk skips this save.
                archiveBatchSaver.SaveToArchive();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (IndexEventSaver.IndexSaveError ex)
            {
                indexAndSyncLog.Info("Exception RecursiveIndex -> RecursiveIndexForNode [Path]: " +
                    ex.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) +
                    " [Message]: " + ex.ToString());

                indexErrors.HandleNodeIndexErrors(
                    ex.ErrorNodes);
            }
            catch (ExecutionFailedException ex)
            {
                // The first Info item is cast with 'as', so a non-node entry gives null. The log
                // then shows a placeholder and a null node is passed on to the error handler.
                INodeInfo node = ex.Info[0] as INodeInfo;
                string nodePath = node == null ? "event was null" : node.Path.Relative;

                indexAndSyncLog.Info(
                    "Exception RecursiveIndex -> RecursiveIndexForNode [Path] "
                    + nodePath +
                    " [Message:] " + ex.ToString());

                if (ex.HasInfo)
                {
                    indexErrors.HandleNodeIndexError(node);
                }
            }
        }

        /// <summary>
        /// recursive indexes a node
        /// </summary>
        /// <param name="nodeInfo">the nodeInfo to index</param>
        protected void RecursiveIndexForNode(INodeInfo nodeInfo)
        {
            ThrowWhenCancelled();

            if (nodeInfo.Path.IsSpecialPath())
                return;

            bool isRoot = String.IsNullOrEmpty(nodeInfo.Path.Relative);
            // The root is never stored as an archive entry, and a node is only added when it still
            // exists on disk.
            if (!isRoot && filesystemActions.NodeExists(nodeInfo.Path))
            {
                archiveBatchSaver.AddNode(nodeInfo.Path, nodeInfo);
            }

            if (nodeInfo.Type == NodeType.Directory)
            {
                var directoryExists = filesystemActions.NodeExists(nodeInfo.Path);
                // The root is always treated as existing, so its children are listed even when the
                // existence check reports false.
                if (isRoot)
                    directoryExists = true;

                if (directoryExists)
                {
                    List<INodeInfo> childNodes = filesystemActions.GetChildNodes(nodeInfo.Path);

                    if (this.ignoreFilter != null)
                        childNodes = this.ignoreFilter.Filter(childNodes, c => c.Path.Relative).ToList();

                    // The list is copied before the loop. A child that fails is logged and
                    // recorded, and its siblings are still walked. Only a cancellation stops the
                    // loop.
                    foreach (var childNode in childNodes.ToList())
                    {
                        ThrowWhenCancelled();

                        try
                        {
                            tryExecute.Execute(() =>
                            {
                                RecursiveIndexForNode(childNode);
                            }, childNode);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (IndexEventSaver.IndexSaveError ex)
                        {
                            indexAndSyncLog.Info("Exception RecursiveIndexForNode -> RecursiveIndexForNode [Path]: " +
                                ex.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) +
                                " [Message]: " + ex.ToString());
                            indexErrors.HandleNodeIndexErrors(
                            ex.ErrorNodes);
                        }
                        catch (ExecutionFailedException ex)
                        {
                            INodeInfo node = ex.Info[0] as INodeInfo;
                            string nodePath = node == null ? "event was null" : node.Path.Relative;

                            indexAndSyncLog.Info(
                                "Exception RecursiveIndexForNode -> RecursiveIndexForNode [Path] "
                                + nodePath +
                                " [Message:] " + ex.ToString());

                            if (ex.HasInfo)
                            {
                                indexErrors.HandleNodeIndexError(node);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexes the node based on the nodeInfo and the child nodes
        /// </summary>
        /// <param name="nodeInfo"></param>
        protected void IndexBaseNode(INodeInfo nodeInfo)
        {
            try
            {
                tryExecute.Execute(() =>
                    {
                        IndexNode(nodeInfo);
                    },
                    nodeInfo);

                // This save runs once per base node, after the whole subtree has been compared
                // with the archive.
                archiveBatchSaver.SaveToArchive();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (IndexEventSaver.IndexSaveError ex)
            {
                indexAndSyncLog.Info("Exception IndexBaseNode -> IndexNode [Path]: " +
                    ex.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) +
                    " [Message]: " + ex.ToString());

                indexErrors.HandleNodeIndexErrors(
                    ex.ErrorNodes);
            }
            catch (ExecutionFailedException ex)
            {
                INodeInfo node = ex.Info[0] as INodeInfo;
                string nodePath = node == null ? "event was null" : node.Path.Relative;

                indexAndSyncLog.Info(
                    "Exception GetRenameEvents -> IndexNode [Path] "
                    + nodePath +
                    " [Message:] " + ex.ToString());

                if (ex.HasInfo)
                {
                    indexErrors.HandleNodeIndexError(node);
                }
            }
        }

        /// <summary>
        /// Indexes a node based on the nodeInfo and the child nodes
        /// </summary>
        /// <param name="nodeInfo"></param>
        protected void IndexNode(INodeInfo nodeInfo)
        {
            ThrowWhenCancelled();

            if (nodeInfo.Path.IsSpecialPath())
                return;

            bool isRoot = String.IsNullOrEmpty(nodeInfo.Path.Relative);
            if (!isRoot)
            {
                if (filesystemActions.NodeExists(nodeInfo.Path))
                {
                    INodeInfo actualNode;
                    // An existing node is updated only when it differs from the archive entry, and
                    // added when the archive has none. Unchanged entries cause no write.
                    if (archive.TryGetNode(nodeInfo.Path, out actualNode))
                    {
                        if (!IsNodeInfoEquel(nodeInfo, actualNode))
                        {
                            archiveBatchSaver.UpdateNode(nodeInfo.Path, nodeInfo);
                        }
                    }
                    else
                    {
                        archiveBatchSaver.AddNode(nodeInfo.Path, nodeInfo);
                    }
                }
                else
                {
                    INodeInfo actualNode;
                    // A node missing from disk is removed from the archive only if the archive
                    // holds it.
                    if (archive.TryGetNode(nodeInfo.Path, out actualNode))
                    {
                        archiveBatchSaver.RemoveNode(actualNode.Path, actualNode);
                    }
                }
            }

            if (nodeInfo.Type == NodeType.Directory)
            {
                var directoryExists = filesystemActions.NodeExists(nodeInfo.Path);
                if (isRoot)
                    directoryExists = true;

                if (!directoryExists)
                {
                    // A directory that no longer exists is removed together with its subtree, and
                    // its children are not listed.
                    archiveBatchSaver.RemoveNode(nodeInfo.Path, nodeInfo);
                    return;
                }

                List<INodeInfo> childNodes = filesystemActions.GetChildNodes(nodeInfo.Path);

                if (this.ignoreFilter != null)
                    childNodes = this.ignoreFilter.Filter(childNodes, c => c.Path.Relative).ToList();

                foreach (var childNode in childNodes.ToList())
                {
                    ThrowWhenCancelled();

                    try
                    {
                        tryExecute.Execute(() =>
                        {
                            IndexNode(childNode);
                        }, childNode);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (IndexEventSaver.IndexSaveError ex)
                    {
                        indexAndSyncLog.Info("Exception IndexNode -> IndexNode [Path]: " +
                            ex.ErrorNodes.Select(x => x.Path.Relative).Aggregate((a, b) => a + ", " + b) +
                            " [Message]: " + ex.ToString());
                        indexErrors.HandleNodeIndexErrors(
                        ex.ErrorNodes);
                    }
                    catch (ExecutionFailedException ex)
                    {
                        INodeInfo node = ex.Info[0] as INodeInfo;
                        string nodePath = node == null ? "event was null" : node.Path.Relative;

                        indexAndSyncLog.Info(
                            "Exception IndexNode -> IndexNode [Path] "
                            + nodePath +
                            " [Message:] " + ex.ToString());

                        if (ex.HasInfo)
                        {
                            indexErrors.HandleNodeIndexError(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes all retry paths from the index.
        /// A retry path is a path with solution retryPath
        /// </summary>
        /// <returns></returns>
        protected bool RemoveRetryIndexPaths()
        {
            // Both guards short-circuit, so without loaded index info nothing is removed and false
            // is returned.
            return
                this.indexInfo != null &&
                this.indexInfo.Loaded &&
                this.indexInfo.RemoveBySolution(SyncLib.DB.Indexing.IndexSolution.retryPath);
        }

        /// <summary>
        /// Removes all ignored paths
        /// </summary>
        /// <param name="nodeInfo"></param>
        /// <returns></returns>
        public INodeInfo FilterIgnoredNodeInfo(INodeInfo nodeInfo)
        {
            // The result is null when the node is ignored, so callers must check for null.
            List<INodeInfo> nodeInfos = this.FilterIgnoredNodeInfos(new List<INodeInfo> { nodeInfo });

            if (nodeInfos == null || nodeInfos.Count == 0)
                return null;

            return nodeInfos[0];
        }

        /// <summary>
        /// Removes all ignored paths
        /// </summary>
        /// <param name="nodeInfos"></param>
        /// <returns></returns>
        protected List<INodeInfo> FilterIgnoredNodeInfos(List<INodeInfo> nodeInfos)
        {
            if (this.ignoreFilter == null)
                return nodeInfos;

            return this.ignoreFilter.Filter(nodeInfos, n => n.Path.Relative).ToList();
        }

        private bool CheckForFirstExistingNode(IPath relativePath, out INodeInfo node)
        {
            // Some nodes do not exist in the file system now
            // But they could be still in the index, where they also might not exist anymore
            // Because of this circumstance we have to make sure the paths we are syncing still exist. 
            // We do this by checking the parent path of the path if the current path do not exist
            do
            {
                ThrowWhenCancelled();

                // The path climbs one parent at a time until a node is found. The loop stops early
                // when Parent returns the same relative path, which avoids an endless loop at the
                // top.
                if (filesystemActions.TryGetNode(relativePath, out node))
                {
                    return true;
                }

                var relativeIntialPath = relativePath.Relative;

                relativePath = relativePath.Parent;

                if (relativeIntialPath == relativePath.Relative)
                {
                    node = null;
                    return false;
                }

            } while (!String.IsNullOrEmpty(relativePath.Relative));

            // The loop ends once the path reaches the empty root path, so the root is tried last.
            if (filesystemActions.TryGetNode(relativePath, out node))
            {
                return true;
            }

            node = null;
            return false;
        }

        private List<IPath> GetRetryIndexPaths()
        {
            if (this.indexInfo != null && this.indexInfo.Loaded)
            {
                // Saved relative paths are turned back into IPath objects for retry. Without
                // loaded index info the result is an empty list.
                return this.indexInfo.GetAllBySolution(SyncLib.DB.Indexing.IndexSolution.retryPath).Select(i => pathfactory.CreateFromRelativePath(i.RelativePath)).ToList();
            }

            return new List<IPath>();
        }

        /// <summary>
        /// The type is compared first, so each 'as' cast below is made on nodes of the same kind
        /// and calls the type-specific Equals.
        /// </summary>
        private bool IsNodeInfoEquel(INodeInfo leftNode, INodeInfo rightNode)
        {
            if (leftNode.Type != rightNode.Type)
                return false;

            if (leftNode.Type == NodeType.File)
                return (leftNode as IFileNode).Equals(rightNode as IFileNode);

            if (leftNode.Type == NodeType.Directory)
                return (leftNode as IDirectoryNode).Equals(rightNode as IDirectoryNode);

            return leftNode.Equals(rightNode);
        }
    }
}
