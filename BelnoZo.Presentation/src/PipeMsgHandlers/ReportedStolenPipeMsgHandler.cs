/*
 * Handles a reported-stolen message by logging off every logged-on account and then removing local
 * data. Stored objects, the archives dir, local replica files and the config dir are removed in
 * turn. It then sends a TheftGuardSuccessPipeTask asynchronously, and the response handler deletes
 * the LocationID setting, shows a message and exits the GUI. If the task cannot be created or
 * sent, the catch deletes all settings, shows the message and exits instead. _blnDeleteFailed
 * gathers every failed file or directory delete so the final message can say whether all data was
 * removed.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.Pipe.PipeMsgs.Receive;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeTasks;
using Utilities;
using Utilities.ErrorReporting;
using Utilities.Interfaces;
using System.IO;
using BelnoZo.Presentation;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class ReportedStolenPipeMsgHandler : BasePipeMsgHandler
    {
        private TheftGuardSuccessPipeTask _objPipeTask;
        /// <summary>
        /// Set to true by any failed directory or file delete and never reset, so a single failure
        /// changes the final message text.
        /// </summary>
        private bool _blnDeleteFailed;
        private IAccountFactory AccountFactory { get { return Business.AccountFactory.getInstance(); } }
        private ISettingFactory SettingFactory { get { return Business.SettingFactory.getInstance(); } }
        private ILocalReplicaFactory LocalReplicaFactory { get { return Business.LocalReplicaFactory.getInstance(); } }

        public ReportedStolenPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg)
        {}

        protected override void ProcessMessage()
        {
            try
            {
                // If a logoff throws, the remaining accounts stay logged on and CleanUp is
                // skipped, because the catch below only reports the error.
                List<Account> lstAccounts = AccountFactory.getLoggedOnAccounts();
                for (int i = 0; i < lstAccounts.Count; i++)
                {
                    AccountTask.getInstance().logoffAccount(lstAccounts[i]);
                }
                CleanUp();
            }
            catch (Exception ex) { ErrorReporter.report(LogCode.UserBehaviourRelated, "Error while running the ReportedStolenPipeMsgHandler.", ex); }
        }

        private void CleanUp()
        {
            //Delete all objects from the configuration. 
            try
            {
                // These DeleteAll calls are not wrapped individually, so an exception from any of
                // them skips all later steps, including the response and the exit, and reaches the
                // outer catch.
                AclFactory.getInstance().DeleteAll();
                ContactFactory.getInstance().DeleteAll();
                SyncProblemManager.deleteAll();
                SyncPathFactory.getInstance().DeleteAll();
                UserIgnoreFactory.getInstance().DeleteAll();
                ProxyCredentialFactory.getInstance().DeleteAll();
                WorkspaceFactory.getInstance().DeleteAll();
                SynchronizerFactory.getInstance().DeleteAll();
                UserFactory.getInstance().DeleteAll();
                AccountFactory.DeleteAll();

                //Delete Archives dir. 
                if (Directory.Exists(Settings.ArchivesDir))
                    try { Directory.Delete(Settings.ArchivesDir, true); }
                    catch (Exception exDel) { _blnDeleteFailed = true; ErrorReporter.report(LogCode.TheftGuardRelated, "Error while deleting the archives dir.", exDel); }
                
                //Delete all LocalReplica files.
                List<LocalReplica> objLocalReplicas = LocalReplicaFactory.GetAll();
                // The replica records are read before LocalReplicaFactory.DeleteAll, because each
                // file path comes from a record's DataLocation. A file that cannot be deleted is
                // reported and the loop continues with the next one.
                for (int i = 0; i < objLocalReplicas.Count; i++)
                {
                    if (File.Exists(objLocalReplicas[i].DataLocation))
                        try { File.Delete(objLocalReplicas[i].DataLocation); }
                        catch (Exception exDel) { _blnDeleteFailed = true; ErrorReporter.report(LogCode.TheftGuardRelated, "Error while deleting a local replica file.", exDel); }
                }
                // After this step the config dir is deleted without an existence check, so a
                // missing dir throws, is caught and is counted as a failed delete.
                LocalReplicaFactory.DeleteAll();

                //Delete config dir.
                try { Directory.Delete(Settings.ConfigDir, true); }
                catch (Exception exDel) { _blnDeleteFailed = true; ErrorReporter.report(LogCode.TheftGuardRelated, "Error while deleting the config dir.", exDel); }

                //Try to build a response message and send it to the SM.
                try
                {
                    _objPipeTask = new TheftGuardSuccessPipeTask();
                    // The handler is attached before SendAsync so that a response arriving quickly
                    // is not missed.
                    _objPipeTask.OnPipeMsgHandled += new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(_objPipeTask_OnPipeMsgHandled);
                    _objPipeTask.SendAsync();
                }
                catch
                {
                    //Delete setting for LocationID
                    SettingFactory.DeleteAll();

                    // This fallback runs only when creating or sending the task throws. It clears
                    // every setting, not just LocationID, before exiting.
                    MessageBox.show("This Dashboard has been reported as stolen!" + Environment.NewLine + (_blnDeleteFailed ? "Not all data could be removed." : "All data has been removed."), "DorneVio® TheftGuard", MessageBoxButtons.OK);
                    GUIManager.exit(false);
                }
            }
            catch (Exception ex)
            {
                // Reaching here means the shredding stopped partway and no message or exit took
                // place.
                ErrorReporter.report(LogCode.UserBehaviourRelated, string.Format("Error while shredding installation"), ex);
            }
        }

        void _objPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<Business.Pipe.PipeMsgs.Response.DefaultPipeMsgResponse> e)
        {
            // Detaching first means a second response, if one arrives, is not handled again.
            _objPipeTask.OnPipeMsgHandled -= new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(_objPipeTask_OnPipeMsgHandled);
            
            //log response
            if (!e.Response.Success)
                ErrorReporter.report(LogCode.TheftGuardRelated, string.Format("Error while setting status to shredded.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Code, e.Response.Description), false);
            
            //Delete setting for LocationID so this installation won't be able to log on.
            Setting objSetting = SettingFactory.getByName("LocationID", false, Settings.LocationID.ToString());
            // A failed response is only logged, and the LocationID setting is still deleted and
            // the GUI still exits. The setting is looked up by the name LocationID, with the
            // current Settings.LocationID as text passed as the third argument.
            SettingFactory.Delete(objSetting);

            // Unlike the fallback, this message uses the title "Error". Both messages choose their
            // second line from _blnDeleteFailed.
            MessageBox.show("This Dashboard has been reported as stolen!" + Environment.NewLine + (_blnDeleteFailed ? "Not all data could be removed." : "All data has been removed."), "Error", MessageBoxButtons.OK);
            GUIManager.exit(false);
        }
    }
}
