/*
 * Handles a pipe message asking this client to remove a workspace: it finds the account by server
 * user name and the workspace by name, looks up the ACL linking them, deletes that ACL through the
 * ACL task and then shows a deletion notification with the workspace label. If either lookup finds
 * nothing it returns silently, while a missing ACL is reported and ignored.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Presentation.Notifications;
using Utilities;
using BelnoZo.Business.API;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class DeleteLocalWorkspacePipeMsgHandler : BasePipeMsgHandler
    {
        /// <summary>
        /// Holds the message cast to its concrete type; it is set at the start of ProcessMessage.
        /// </summary>
        private DeleteLocalWorkspacePipeMsg _objPipeMsg = null;

        /// <summary>
        /// These getters fetch each factory singleton on every access instead of keeping a
        /// reference.
        /// </summary>
        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }
        private IWorkspaceFactory WorkspaceFactory { get { return BelnoZo.Business.WorkspaceFactory.getInstance(); } }
        private IAclFactory AclFactory { get { return BelnoZo.Business.AclFactory.getInstance(); } }

        public DeleteLocalWorkspacePipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (DeleteLocalWorkspacePipeMsg) PipeMsg;
                Account objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);
                Workspace objWorkspace = WorkspaceFactory.getByName(_objPipeMsg.WorkspaceName);

                // An unknown account or workspace ends processing without any report, unlike the
                // missing-ACL case below.
                if (objAccount == null || objWorkspace == null)
                {
                    return;
                }
                else
                {
                    Acl objAcl = AclFactory.getByAccountAndWorkspace(objAccount, objWorkspace);
                    if (objAcl != null)
                    {
                        // Delete workspace

                        AclTask.getInstance().Delete(objAcl);

                        // The workspace label is passed as a one-element argument array along with
                        // the notification type.
                        GUIManager.notify<DeleteWorkspaceNotification>(new[] { objWorkspace.Label });

                    }
                    else
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.UNABLE_TO_DELETE_NO_ACL, string.Format("Received request for deleting the acl for Account {0} and Workspace {1}, but there is no such ACL on this client!! ==> ignored", _objPipeMsg.AccountName, _objPipeMsg.WorkspaceName));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast of the message, is reported here instead
                // of reaching the caller.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_ERROR_DELETELOCALWORKSPACE, "Error while running the DeleteLocalWorkspacePipeMsgHandler.", ex);
            }
        }
    }
}
