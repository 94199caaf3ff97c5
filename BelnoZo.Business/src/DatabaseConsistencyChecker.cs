using System;
using System.Collections.Generic;
using System.ComponentModel;
using DaldeNor;

namespace BelnoZo.Business
{
    /// <summary>
    /// Class to check database consistency at startup. The consistency between database(DB) files and local replicas, 
    /// between local replicas and workspaces(Root Folders), and checking existing datapaths for
    /// old or deleted database(DB) files and local replicas.
    /// </summary>
    public static class DatabaseConsistencyChecker
    {
        /// <summary>
        /// Method to initialize this class.
        /// </summary>
        public static void init()
        {
            // The handler is subscribed before check runs, so fixes raised from then on are
            // already handled.
            Data.LocalReplicaTable.getInstance().DatabaseInconsistenciesFixed += new Data.LocalReplicaTable.DatabaseInconsistenciesFixedEventHandler(DatabaseConsistencyChecker_DatabaseInconsistenciesFixed);
            check();
        }

        #region Destroy Orphan Synchronizers
        /// <summary>
        /// Method to remove database(DB) files from disk that don't have corresponding workspaces(Root Folders).
        /// </summary>
        private static void check()
        {
            // Orphans are collected and removed from the factory after the loop, so the factory is
            // not changed while it is being enumerated.
            List<Synchronizer> removed = new List<Synchronizer>();
            
            foreach (var synchronizer in SynchronizerFactory.getInstance().GetAll())
            {
                if (WorkspaceFactory.getInstance().getBySynchronizer(synchronizer) == null)
                {
                    removed.Add(synchronizer);
                    // Each delete runs on its own background worker and is not awaited, so the
                    // data may still exist on disk after check returns.
                    System.ComponentModel.BackgroundWorker bgw = new System.ComponentModel.BackgroundWorker();
                    bgw.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_DeleteData);
                    bgw.RunWorkerAsync(synchronizer.WorkspaceArchiveDir);
                }
            }
            removed.ForEach(SynchronizerFactory.getInstance().Delete);
        }
        #endregion //Destroy Orphan Synchronizers

        /// <summary>
        /// Method to uninitialize this class.
        /// </summary>
        public static void stop()
        {
            // Removing a new delegate instance works because delegate removal compares the target
            // and the method, not the instance.
            Data.LocalReplicaTable.getInstance().DatabaseInconsistenciesFixed -= new Data.LocalReplicaTable.DatabaseInconsistenciesFixedEventHandler(DatabaseConsistencyChecker_DatabaseInconsistenciesFixed);
        }

        #region Destroy Inconsistent Synchronizers

        /// <summary>
        /// Event handler of database inconsistencied fixed event.
        /// </summary>
        /// <param name="arrDeletedLocalData">A list of local data that has been deleted.</param>
        /// <param name="arrAddedLocalData">A list of local data that has been added.</param>
        private static void DatabaseConsistencyChecker_DatabaseInconsistenciesFixed(List<Dictionary<string, string>> arrDeletedLocalData, List<Dictionary<string, string>> arrAddedLocalData)
        {
            if (arrDeletedLocalData != null)
            {
                foreach (Dictionary<string, string> row in arrDeletedLocalData)
                {
                    // Rows that have no DataPath, or an empty one, are skipped.
                    if (row.ContainsKey("DataPath") && !string.IsNullOrEmpty(row["DataPath"]))
                    {
                        System.ComponentModel.BackgroundWorker bgw = new System.ComponentModel.BackgroundWorker();
                        bgw.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_DeleteData);
                        bgw.RunWorkerAsync(row["DataPath"]);
                    }
                }
            }
        }

        /// <summary>
        /// Method to remove the existing data defined by the Datapath(Database(DB) file only).
        /// </summary>
        /// <param name="sender">The background worker doing the job.</param>
        /// <param name="e">Event arguments.</param>
        private static void bgw_DeleteData(object sender, DoWorkEventArgs e)
        {
            // The path may name either a file or a directory. A path that does not exist is left
            // alone without error.
            string sPath = (string)e.Argument;
            try
            {
                if (System.IO.File.Exists(sPath))
                {
                    System.IO.File.Delete(sPath);
                }
                else if (System.IO.Directory.Exists(sPath))
                {
                    // The directory is deleted recursively, including everything inside it.
                    System.IO.Directory.Delete(sPath, true);
                }
            }
            catch (Exception ex)
            {
                // The error is reported and not rethrown, so the worker always ends without an
                // error result.
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.WorkspaceSynchronizerDeleteFailed, "Failed to destroy inconsistent localreplica Datapath: Failed to delete the Data File/Directory: " + sPath, ex);
            }
        }

        #endregion //Destroy Inconsistent Synchronizers
    }
}
