/*
 * Looks up the workspace named in an update-user-list pipe message and picks one of two refresh
 * paths. If the workspace is known, it queues a get-permissions request for each logged-on account
 * holding an accepted ACL on it. Otherwise it asks for the account info of the account named in
 * the message to be updated. Requests are only started here and not awaited.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Business.API;


using Logging;


namespace BelnoZo.Presentation.PipeMsgHandlers
{
    /// <summary>
    /// Refreshes permissions for one workspace when it is known locally, otherwise refreshes the
    /// account's whole user list.
    /// </summary>
    public class UpdateUserListPipeMsgHandler : BasePipeMsgHandler
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(UpdateUserListPipeMsgHandler));
        private UpdateUserListPipeMsg _objPipeMsg = null;

        private IPermissionFactory UserFactory { get { return PermissionFactory.getInstance(); } }
        /// <summary>
        /// The type name is fully qualified because, inside this class, WorkspaceFactory refers to
        /// this property.
        /// </summary>
        private IWorkspaceFactory WorkspaceFactory { get { return BelnoZo.Business.WorkspaceFactory.getInstance(); } }

        public UpdateUserListPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                // A message of any other type makes this cast throw, and the catch below reports
                // it.
                _objPipeMsg = (UpdateUserListPipeMsg)PipeMsg;

                // A null result sends control to the account-wide refresh in the else branch.
                Workspace workspace = WorkspaceFactory.getByName(_objPipeMsg.WorkspaceName);

                if (workspace!=null)
                {
                    // Update permissions for this workspace

                    foreach (Acl acl in AclFactory.getInstance().getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.ACCEPTED, workspace))
                    {
                        // Each permissions request is sent without waiting, so several may be in
                        // flight at once.
                        Account account = AccountFactory.getInstance().GetObject(acl.AccountID);

                        // create task to get new permissions
                        var getPermissionsApiTask = ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(account, workspace);

                        // send the api message
                        getPermissionsApiTask.sendAsync();

                    }

                }

                else
                {
                    // Update user list for the account (acl's)
                    Account objAccount = AccountFactory.getInstance().getByServerUserName(_objPipeMsg.AccountName);

                    AccountTask.getInstance().updateAccountInfo(objAccount);
                }
            }
            catch (Exception ex)
            {
                // Errors from the lookups and casts are reported here rather than rethrown to the
                // caller.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the UpdateUserListPipeMsgHandler.", ex);
            }
        }
    }
}
