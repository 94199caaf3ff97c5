/*
 * Reads and writes the index's status flags as named rows in the client settings table, and resets
 * the client archive when the index is invalidated. Each member opens its own ClientUnitOfWork
 * from the stored SQLite connection info, does its reads and writes, and commits with Complete
 * before the unit is disposed, so no state is held between calls. Two settings are used:
 * "Updating", a boolean, and "IndexStatus", the name of an IndexStatus value. A setting that is
 * missing when first read is created with a default, false or Incomplete, so later reads find it.
 */
using System;
using IO;
using IO.filesystem.Watcher;
using IO.Path;
using SyncLib.Archive;
using SyncLib.DB;
using SyncLib.DB.Indexing;
using SyncLib.DB.UnitOfWork;
using Sync.Node;
using Sync.Archive;
using DB.Data.Connection;
using SyncLib.Client.DB;
using SyncLib.DB.Models;

namespace SyncLib.Indexing
{
    internal class IndexDatabaseAccessComponent : IIndexDatabaseAccess
    {
        private string workspace;
        private IClientArchive archive;
        private ISqlLiteInfo clientDatabaseConnectionInfo;

        public IndexDatabaseAccessComponent(string workspace, IClientArchive archive, ISqlLiteInfo clientDatabaseConnectionInfo)
        {
            this.archive = archive;
            this.workspace = workspace;
            this.clientDatabaseConnectionInfo = clientDatabaseConnectionInfo;
        }

        /// <summary>
        /// Builds a fresh unit of work on every call from the connection info; callers wrap it in
        /// using so it is disposed after Complete.
        /// </summary>
        protected IBaseUnitOfWork GetUnitOfWork(string workspaceName)
        {
            return new ClientUnitOfWork(clientDatabaseConnectionInfo);
        }

        /// <summary>
        /// The getter returns the stored "Updating" flag; the setter overwrites it and commits at
        /// once.
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                using (IBaseUnitOfWork unitOfWork = GetUnitOfWork(workspace))
                {
                    // Get currently running for workspace
                    Setting settingIndexerRunning = unitOfWork.Settings.GetByName("Updating");

                    // On the first read there is no row yet, so the flag is seeded as false and
                    // committed, and the setting exists for later reads and writes.
                    if (settingIndexerRunning == null)
                    {
                        unitOfWork.Settings.SetByName("Updating", false);
                        unitOfWork.Complete();
                        return false;
                    }
                    else
                    {
                        // Boolean.Parse accepts "True" or "False" in any case and throws
                        // FormatException on any other stored text.
                        return Boolean.Parse(settingIndexerRunning.Value);
                    }
                }
            }
            set
            {
                using (IBaseUnitOfWork unitOfWork = GetUnitOfWork(workspace))
                {
                    unitOfWork.Settings.SetByName("Updating", value);
                    unitOfWork.Complete();
                }
            }
        }

        /// <summary>
        /// Only the Indexed status counts as indexed; Incomplete and Indexing both return false,
        /// and a missing setting is created as Incomplete.
        /// </summary>
        public bool IsIndexed()
        {
            using (IBaseUnitOfWork unitOfWork = GetUnitOfWork(workspace))
            {
                // Get index status
                Setting settingIndexStatus = unitOfWork.Settings.GetByName("IndexStatus");

                // Check if setting has been set yet
                if (settingIndexStatus == null)
                {
                    settingIndexStatus = new Setting { Name = "IndexStatus", Value = IndexStatus.Incomplete.ToString() };
                    unitOfWork.Settings.Add(settingIndexStatus);
                    unitOfWork.Complete();
                    return false;
                }

                // Check if the index status is incomplete
                if (settingIndexStatus.Value.ToLower() == IndexStatus.Incomplete.ToString().ToLower())
                {
                    return false;
                }
                else if (settingIndexStatus.Value.ToLower() == IndexStatus.Indexing.ToString().ToLower())
                {
                    return false;
                }
                else if (settingIndexStatus.Value.ToLower() == IndexStatus.Indexed.ToString().ToLower())
                {
                    return true;
                }

                // Reached only when the stored text matches none of the three names even with case
                // ignored, since each comparison lowercases both sides.
                throw new InvalidOperationException("Index status has an invalid value");
            }
        }

        public IndexStatus GetIndexStatus()
        {
            using (IBaseUnitOfWork unitOfWork = GetUnitOfWork(workspace))
            {
                 // Get index status
                Setting settingIndexStatus = unitOfWork.Settings.GetByName("IndexStatus");

                // Check if setting has been set yet
                if (settingIndexStatus == null)
                {
                    settingIndexStatus = new Setting { Name = "IndexStatus", Value = IndexStatus.Incomplete.ToString() };
                    unitOfWork.Settings.Add(settingIndexStatus);
                    unitOfWork.Complete();
                    return IndexStatus.Incomplete;
                }

                // Enum.Parse here is case-sensitive, so "Indexed" parses but "indexed" throws,
                // unlike the lowercased checks in IsIndexed.
                return (IndexStatus)Enum.Parse(typeof(IndexStatus), settingIndexStatus.Value);
            }
        }

        /// <summary>
        /// Upserts the status as its enum name, so IndexStatus.Indexed is stored as "Indexed", the
        /// form GetIndexStatus parses back; both paths return true.
        /// </summary>
        public bool SetIndexStatus(IndexStatus pIndexStatus)
        {
            using (IBaseUnitOfWork unitOfWork = GetUnitOfWork(workspace))
            {
                 // Get index status
                Setting settingIndexStatus = unitOfWork.Settings.GetByName("IndexStatus");

                if (settingIndexStatus != null)
                {
                    unitOfWork.Settings.SetByName("IndexStatus", pIndexStatus.ToString());
                    unitOfWork.Complete();
                    return true;
                }
            
                // Setting doesn't exist, create it.
                settingIndexStatus = new Setting { Name = "IndexStatus", Value = pIndexStatus.ToString() };
                unitOfWork.Settings.Add(settingIndexStatus);
                unitOfWork.Complete();
            }

            return true;
        }

        public bool InvalidateIndex()
        {
            using (IBaseUnitOfWork unitOfWork = GetUnitOfWork(workspace))
            {
                // The archive is cleared before the status is written, so if Clear throws, the
                // using block exits and the status stays as it was.
                archive.Clear();

                // Get index status and set it to incomplete or create it as incomplete
                Setting settingIndexStatus = unitOfWork.Settings.GetByName("IndexStatus");

                if (settingIndexStatus == null)
                {
                    settingIndexStatus = new Setting { Name = "IndexStatus", Value = IndexStatus.Incomplete.ToString() };
                    unitOfWork.Settings.Add(settingIndexStatus);
                }
                else
                {
                    unitOfWork.Settings.SetByName("IndexStatus", IndexStatus.Incomplete.ToString());
                }

                // One Complete commits either the insert or the update, leaving the status
                // Incomplete so IsIndexed returns false until the status is set to Indexed again.
                unitOfWork.Complete();
            }

            return true;
        }
    }
}
