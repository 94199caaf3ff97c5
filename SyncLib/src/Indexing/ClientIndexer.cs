/*
 * Client-side indexer that keeps its index state in a local database and restores index work left
 * over from a cancelled run. Each settings read or write opens a fresh ClientUnitOfWork from the
 * stored connection info. The "Updating" and "IndexStatus" settings are created with defaults the
 * first time they are read. The scheduler it creates shares the same pathsToIndex store, so paths
 * saved on cancel are read back by Load and scheduled again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IO;
using Logging;
using SyncLib.DB.UnitOfWork;
using IO.Path;
using SyncLib.Cancellation;
using SyncLib.Event;
using SyncLib.Index;
using SyncLib.Events;
using SyncLib.DB.Models;
using SyncLib.DB.Indexing;
using SyncLib.Client.Indexing;
using SyncLib.Client.DB;
using DB.Data.Connection;
using SyncLib.Filter;
using SyncLib.Replica;
using SyncLib.Archive;

namespace SyncLib.Indexing
{
    public class ClientIndexer : Indexer
    {
        /// <summary>
        /// Every unit of work opens from this connection info, whatever workspace name is passed to
        /// GetUnitOfWork.
        /// </summary>
        private readonly ISqlLiteInfo clientDatabaseConnectionInfo;

        IPathsToIndex pathsToIndex;

        public ClientIndexer(LogGroup logger, IRootNode root, IArchive archive, string workspaceName, IIndexInfo indexInfo, IPathFilter pathFilter, IPathFactory pathfactory, IPathsToIndex pathsToIndex, IReplicaChanges replicaChanges, ISqlLiteInfo databaseConnectionInfo, IFileSystemActionsNew filesystemActions)
            : base(logger, root, archive, workspaceName, indexInfo, pathFilter, pathfactory, replicaChanges, filesystemActions)
        {
            this.clientDatabaseConnectionInfo = databaseConnectionInfo;
            this.pathfactory = pathfactory;
            this.pathsToIndex = pathsToIndex;
            // CreateIndexScheduler reads pathsToIndex and pathfactory, so both are assigned before
            // the scheduler is initialized.
            InitializeIndexInfo();
            InitializeIndexScheduler();
        }

        protected override IIndexscheduler CreateIndexScheduler()
        {
            // The scheduler gets a sub log group for this workspace and the indexer's cancellation
            // token.
            return new ClientIndexscheduler(logger.GetSubGroup(Logging.Targets.LogTargets.SyncLog(WorkspaceName)), WorkspaceName, pathsToIndex, pathfactory, GetToken());
        }

        /// <summary>
        /// Any exception while restoring saved paths is swallowed, and the method reports false
        /// instead.
        /// </summary>
        public override bool Load()
        {
            try
            {
                LoadSavedToIndexPaths();
                return true;
            } catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads all required paths to indexscheduler for proper synchronisation
        /// </summary>
        private void LoadSavedToIndexPaths()
        {
            // Whatever the store returns is scheduled straight away; nothing is kept here.
            List<IndexPath> savedPaths = pathsToIndex.ClearAllFileSystemEvents();
            SchedulePaths(savedPaths);
        }

        /// <summary>
        /// Handles the scheduling to indexscheduler for a set of paths
        /// </summary>
        /// <param name="paths"></param>
        private void SchedulePaths(List<IndexPath> paths)
        {
            foreach(var p in paths)
            {
                IndexPathType type = p.Action;

                switch (type)
                {
                    // A Root entry schedules a full index and returns, so later entries are
                    // skipped. Example: [Path a, Root, Path b] schedules a, then a full index, and
                    // never b.
                    case IndexPathType.Root:
                        // With a null scheduler, the ?. calls make every entry a no-op.
                        indexScheduler?.ScheduleFullIndex();
                        return;
                    case IndexPathType.Path:
                        indexScheduler?.SchedulePathIndex(pathfactory.CreateFromRelativePath(p.Path));
                        break;
                    case IndexPathType.Event:
                        // Stored paths are relative, so each is rebuilt through pathfactory. Every
                        // event is scheduled in its own one-item list.
                        ReplicaEvent e = new ReplicaEvent(pathfactory.CreateFromRelativePath(p.Path), p.EventType, p.SyncPathType, p.NodeType);
                        e.IsRenameCandidate = p.IsRenameCandidate;
                        indexScheduler?.ScheduleEventIndex(new List<IReplicaEvent>()
                        {
                            e
                        });
                        break;
                }
            }
        }

        #region overriden methods

        /// <summary>
        /// Gets or sets a value that indicates whether the index is in process of updating
        /// </summary>
        public override bool IsUpdating
        {
            get
            {
                using (IBaseUnitOfWork uof = GetUnitOfWork(WorkspaceName))
                {
                    Setting setting = uof.Settings.GetByName("Updating");
                    if (setting == null)
                    {
                        // A missing setting is created and persisted as false, so the first read
                        // both writes and returns false.
                        uof.Settings.SetByName("Updating", false);
                        uof.Complete();

                        return false;
                    }

                    // Boolean.Parse accepts only "true" or "false" in any letter case; any other
                    // stored value throws FormatException.
                    return Boolean.Parse(setting.Value);
                }
            }
            protected set
            {
                using (IBaseUnitOfWork uof = GetUnitOfWork(WorkspaceName))
                {
                    uof.Settings.SetByName("Updating", value);
                    uof.Complete();
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the index is indexed for a sync to be performable
        /// </summary>
        /// <returns>true if the index is indexed and the files are syncable; false otherwise</returns>
        public override bool IsIndexed()
        {
            using (IBaseUnitOfWork uof = GetUnitOfWork(WorkspaceName))
            {
                Setting setting = uof.Settings.GetByName("IndexStatus");
                if (setting == null)
                {
                    // A missing status is persisted as Incomplete, so the first call reports not
                    // indexed.
                    setting = new Setting() { Name = "IndexStatus", Value = IndexStatus.Incomplete.ToString() };
                    uof.Settings.Add(setting);
                    uof.Complete();

                    return false;
                }

                // Comparisons ignore letter case; only Indexed yields true, and any value other
                // than the three statuses throws.
                if ((setting.Value).ToLower() == IndexStatus.Incomplete.ToString().ToLower())
                    return false;

                else if ((setting.Value).ToLower() == IndexStatus.Indexing.ToString().ToLower())
                    return false;

                else
                    if ((setting.Value).ToLower() == IndexStatus.Indexed.ToString().ToLower())
                    return true;

                else
                    throw new InvalidOperationException("Index status has an invalid value");
            }
        }

        protected override IBaseUnitOfWork GetUnitOfWork(String workspaceName)
        {
            // The workspace name is ignored; the same client database is used every time.
            return new ClientUnitOfWork(clientDatabaseConnectionInfo);
        }

        /// <summary>
        /// Gets the indexing status
        /// </summary>
        /// <returns>the indexing status as an enum</returns>
        public override IndexStatus GetIndexStatus()
        {
            using (IBaseUnitOfWork uof = GetUnitOfWork(WorkspaceName))
            {
                Setting setting = uof.Settings.GetByName("IndexStatus");
                if (setting == null)
                {
                    setting = new Setting() { Name = "IndexStatus", Value = IndexStatus.Incomplete.ToString() };
                    uof.Settings.Add(setting);
                    uof.Complete();

                    return IndexStatus.Incomplete;
                }

                // Enum.Parse here is case-sensitive, so a stored value in a different case, which
                // IsIndexed accepts, throws ArgumentException here.
                return (IndexStatus)Enum.Parse(typeof(IndexStatus), setting.Value);
            }
        }

        /// <summary>
        /// Creates or updates the index status setting
        /// </summary>
        /// <returns>true</returns>
        public override bool SetIndexStatus(IndexStatus pIndexStatus)
        {
            using (IBaseUnitOfWork uof = GetUnitOfWork(WorkspaceName))
            {
                Setting setting = uof.Settings.GetByName("IndexStatus");
                // The status is inserted as a new row when absent and updated by name otherwise;
                // either way the method returns true.
                if (setting == null)
                {
                    setting = new Setting() { Name = "IndexStatus", Value = pIndexStatus.ToString() };
                    uof.Settings.Add(setting);
                    uof.Complete();
                }
                else
                {
                    uof.Settings.SetByName("IndexStatus", pIndexStatus.ToString());
                    uof.Complete();
                }
            }

            return true;
        }

        public override bool InvalidateIndex()
        {
            using (IBaseUnitOfWork uof = GetUnitOfWork(WorkspaceName))
            {
                //remove all nodes in archive
                archive.Clear();

                //update the index settings
                Setting setting = uof.Settings.GetByName("IndexStatus");
                if (setting == null)
                {
                    setting = new Setting() { Name = "IndexStatus", Value = IndexStatus.Incomplete.ToString() };
                    uof.Settings.Add(setting);
                }
                else
                {
                    uof.Settings.SetByName("IndexStatus", IndexStatus.Incomplete.ToString());
                }

                uof.Complete();
            }

            return true;
        }

        #endregion overriden methods
    }
}
