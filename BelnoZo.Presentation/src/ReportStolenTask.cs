/*
 * Handles a stolen-device report by logging off all accounts and wiping local data, then notifying
 * the server and closing the app. ReportStolen logs off each logged-on account and then calls
 * removeLocalData. That method marks ACLs as shredded, clears replica data locations, deletes
 * synchronizer records and removes the collected files and folders. Its finally block always calls
 * localDataRemoved, which sends the success API task, deletes local settings, shows the user
 * whether any data is left and exits the GUI. Failures at each stage are reported through
 * ErrorReportManager and do not stop the later steps.
 */
using ErrorHandling;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Business.API;
using System;
using System.Collections.Generic;
using System.IO;
using Utilities;
using Utilities.Interfaces;

namespace BelnoZo.Presentation {
    public partial class ReportStolenTask {
        /// <summary>
        /// Collects every file and directory to delete; removeLocalData appends to this same list,
        /// so the final message checks all of these paths.
        /// </summary>
        private readonly List<String> _lstDataPaths = new List<String>();

        public void ReportStolen()
        {
            try
            {
                List<Account> accounts = AccountFactory.getInstance().getLoggedOnAccounts();
                for (int ii = 0; ii < accounts.Count; ii++)
                {
                    // The try is per account, so a failed logoff of one account still lets the
                    // others be logged off.
                    try
                    {
                        AccountTask.getInstance().logoffAccount(accounts[ii], true);
                    }
                    catch (Exception exc)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.SHRLDH0003, "Error while running the ReportedStolenPipeMsgHandler.", exc);
                    }
                }
                // Runs only after every logoff has been attempted; if reading the accounts throws,
                // the outer catch reports it and no data is removed.
                removeLocalData();
            }
            catch (Exception exc) {
                Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.SHRLDH0003, "Error while running the ReportedStolenPipeMsgHandler.", exc);
            }            
        }

        private void removeLocalData()
        {
            try
            {
                // This holds a reference to the field, not a copy, so every Add below also updates
                // _lstDataPaths.
                List<String> dirsAndFilesToRemove = _lstDataPaths;

                List<Acl> aclList = AclFactory.getInstance().GetAll();
                foreach (Acl acl in aclList)
                {
					// ACLs that are already shredded are left alone; for the others, the encrypted
					// workspace key is blanked and the new status is saved.
					if (acl.Status != AclState.SHREDDED)
					{
						acl.WorkspaceKeyEnc = "";
						acl.Status = AclState.SHREDDED;
						AclFactory.getInstance().Update(acl);
					}					
				}

                // delete local replica storage
                List<LocalReplica> localReplicas = LocalReplicaFactory.getInstance().GetAll();
                for (int ii = 0; ii < localReplicas.Count; ii++)
                {
                    // The location is recorded before it is blanked in the stored replica, so the
                    // folder can still be deleted afterwards.
                    dirsAndFilesToRemove.Add(localReplicas[ii].DataLocation);                  
                    localReplicas[ii].DataLocation = "";
                    LocalReplicaFactory.getInstance().Update(localReplicas[ii]);
                }

                SynchronizerFactory.getInstance().DeleteAll();
                dirsAndFilesToRemove.Add(Settings.ArchivesDir);
                dirsAndFilesToRemove.Add(Settings.LocalDatabasePath);
                dirsAndFilesToRemove.Add(Settings.ConfigDir);
                // Each path is deleted as a file or as a whole directory tree, whichever exists;
                // removeData ignores missing paths.
                dirsAndFilesToRemove.ForEach(dir => removeData(dir));
            }
            catch (Exception exc)
            {
                Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.SHRLDH0003, String.Format("Error while shredding installation"), exc);
            }
            finally            
            {
                // The finally block makes sure the server notification, the message and the exit
                // happen even if shredding threw partway.
                localDataRemoved();
            }
            
        }

        private void removeData(string strDataPath) {
            // Delete errors are swallowed; anything left behind is found later by the existence
            // check in the final message.
            if (File.Exists(strDataPath)) {
                try { File.Delete(strDataPath); } catch { }
            } else if (Directory.Exists(strDataPath)) {
                try { Directory.Delete(strDataPath, true); } catch { }
            }
        }

        private void localDataRemoved() {
            try {
                IApiTask<BaseApiResponse> task = ApiTaskFactory.getInstance().TheftGuardSuccessApiTask(Settings.LocationID.ToString());
                task.OnApiMsgHandled += theftGuardSuccessApiTask_OnApiMsgHandled;
                task.sendAsync();
            } catch (Exception exc) {
                // This runs only if creating or sending the task throws; the finally block below
                // runs either way.
                Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.SHRLDH0002, "Error while setting status to shredded.", exc);
            } finally {
                try {
                    // Each cleanup step has its own try, so a failure here does not block the
                    // message box or the exit.
                    LocalSettingFactory.getInstance().DeleteAll();
                } catch (Exception) { }

                try {
                    // Both deletions share one try, so if the file delete throws, the config
                    // directory is not deleted here.
                    File.Delete(Settings.LocalDatabasePath);
                    Directory.Delete(Settings.ConfigDir, true);
                } catch { }

                // The message depends on whether any collected path still exists. For example, if
                // one replica folder could not be deleted, it reads "Not all data could be
                // removed."
                MessageBox.show("This Dashboard has been reported as stolen!" + Environment.NewLine + (_lstDataPaths.Exists(p => File.Exists(p) || Directory.Exists(p)) ? "Not all data could be removed." : "All data has been removed."), "TheftGuard", MessageBoxButtons.OK);

                GUIManager.exit(false);
            }            
        }
    }
}
