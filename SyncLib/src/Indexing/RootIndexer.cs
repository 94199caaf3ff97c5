using SyncLib.Index;
using Ignores;
using IO;
using IO.Path;
using Logging;
using Sync.Node;
using Sync.Replica;
using System;
using DbModels = SyncLib.DB;

namespace SyncLib.Indexing
{
    /// <summary>
    /// Indexer implementation for the entire IO Tree under a specified root node.
    /// </summary>
    internal class RootIndexer : PathIndexer
    {
        private readonly IRootNode root;

        /// <summary>
        /// Indexer implementation for the entire IO Tree under a specified root node.
        /// </summary>
        /// <param name="root">root path</param>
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
        public RootIndexer(
            IRootNode root,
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
            : base(workspaceName, indexInfo, indexAndSyncLog, ignoreFilter, archive, indexStatus, indexErrors, pathfactory, databaseAccess, filesystemActions)
        {
            this.root = root;
        }

        /// <summary>
        /// indexes from the root node recursively through the whole IO Tree
        /// </summary>
        /// <returns></returns>
        public bool Index()
        {
            /*
             * Indexing - index
             * All existing nodes will be clone to archive
             * They are clone to archive whether they were existing in the archive or not  
             */

            bool cancelled = false;

            DateTimeOffset startTime = DateTimeOffset.UtcNow;

            // A busy indexer returns before the try block, so the running scan keeps its status.
            if (indexerStatus.Status != IndexerStatus.NotIndexing)
                return false;

            try
            {
                ThrowWhenCancelled();

                indexerStatus.Status = IndexerStatus.FullIndex;


                indexAndSyncLog.Info("----- Full index -----");

                AddIndexerToIndexingWorkspaces();

                StartIndexing("", out startTime);

                indexAndSyncLog.Info("----- Clear archive -----");
                // A full scan rebuilds the archive from nothing. Every node that exists on disk is
                // added again during RecursiveIndex.
                archive.Clear();

                // Make sure the archive is empty 
                if (archive.Count() == 0L || !archive.Validate())
                    archive.Clear();

                indexAndSyncLog.Info("----- Clear index errors -----");

                // cleared the index errors to clear all the out of date index errors
                if (this.indexInfo != null && this.indexInfo.Loaded)
                {
                    // Old index errors, retry paths among them, are dropped, because a full scan
                    // checks every path again and would record any that still fail.
                    this.indexInfo.Clear();
                    if (this.indexInfo.Count() == 0)
                        indexAndSyncLog.Info("----- Index errors cleared -----");
                }
                else
                {
                    indexAndSyncLog.Info("----- Index errors not loaded -----");
                }


                // The scan is marked complete here, but the finally block marks it incomplete
                // again if any node errors were recorded during the walk.
                IndexRoot();

                FinishIndexing("", DbModels.Indexing.IndexStatus.Indexed, startTime);
                return true;
            }
            catch (OperationCanceledException)
            {
                cancelled = true;

                indexAndSyncLog.Error("----- Operation cancelled fill index -----");

                FinishIndexing("", DbModels.Indexing.IndexStatus.Incomplete, startTime);

                return false;
            }
            catch (Exception ex)
            {
                indexAndSyncLog.Error("----- Fatal error during full index -----", ex);

                FinishIndexing("", DbModels.Indexing.IndexStatus.Incomplete, startTime);

                return false;
            }
            finally
            {
                // If there are index errors the index status is reset to incomplete to make sure that a index does not end in complete mode.
                // It is because the archive does not have the paths which caused the index errors.
                
                if (indexErrors.CheckNoIndexErrors() == false)
                {
                    indexAndSyncLog.Error(
                        "RunIndex->CheckIfIndexIsCompleteAnd() returned False: Reset Indexstatus to Incomplete");

                    indexAndSyncLog.Error("This is caused by index errors. The index errors are: ");

                    // Each recorded error is written to the log before the failure is reported, so
                    // the paths left out of the archive can be traced.
                    foreach (var indexError in indexErrors.GetIndexErrors())
                    {
                        indexAndSyncLog.Error(
                            $"Index error on [{indexError.NodeType}] path: [{indexError.RelativePath}] with error reason: [{indexError.IndexReason}]. " +
                            $"IndexSolution: [{indexError.IndexSolution}]");
                    }

                    FinishIndexing("", DbModels.Indexing.IndexStatus.Incomplete, startTime);

                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.FailedArgs(DbModels.Indexing.IndexType.FullIndex));
                }
                else if (cancelled == false)
                {
                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.SuccessArgs(DbModels.Indexing.IndexType.FullIndex));
                }
                else
                {
                    InvodeIndexingCompleted(
                        this,
                        IndexerCompletedEventArgs.FailedArgs(DbModels.Indexing.IndexType.FullIndex));
                }

                RemoveIndexerFromIndexingWorkspaces();

                indexerStatus.Status = IndexerStatus.NotIndexing;
            }
        }

        /// <summary>
        /// indexes the root node recursively based on the root directory specified
        /// </summary>
        private void IndexRoot()
        {
            //Gets the root node information
            INodeInfo rootInfo = new LocalDirectoryNode(root, filesystemActions.Filesystem);

            // A newly constructed object is never null, so this branch does not run.
            if (rootInfo == null)
            {
                indexAndSyncLog.Info("----- full sync stopped root path is null -----");
                return;
            }

            // An ignored root gives null, and the scan then stops with an empty archive.
            rootInfo = FilterIgnoredNodeInfo(rootInfo);

            if (rootInfo == null)
            {
                indexAndSyncLog.Info("----- full sync stopped all nodes are in the ignore list -----");
                return;
            }

            SetupBeforeIndexing();

            // RecursiveIndex adds nodes without comparing them, which fits the archive having just
            // been cleared.
            RecursiveIndex(rootInfo);
        }
    }
}
