/*
 * Runs the suspend-workspace form for the workspace held in its form info. On load it finds the
 * logged-on account with the highest permissions for that workspace and shows its email and the
 * workspace label; if there is no such account, it reports an error and closes the form.
 * Suspending closes the workspace, sets every Active ACL of the logged-on accounts on that
 * workspace to Disabled, saves them in one update and closes the form. Handlers are attached in
 * initialise and all of them are detached when the form closes.
 */
using ErrorHandling;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using Logging;
using DaldeNor;
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Class that deals with the functionality of SuspendWorkspace
    /// </summary>
    public class SuspendWorkspaceController : BaseController<ISuspendWorkspace, SuspendWorkspaceFormInfo>
    {
        #region Logger
        
        /// <summary>
        /// Main Class Logger: SuspendWorkspaceController
        /// </summary>
        private new static readonly ILog log = LogManager.GetClassLogger(typeof(SuspendWorkspaceController));
        
        #endregion

        #region Member Variables

        /// <summary>
        /// Account object showed in the GUI
        /// </summary>
        protected Account _objAccount;

        #endregion

        #region Construction
        
        public SuspendWorkspaceController(ISuspendWorkspace pGuiInterface) : base (pGuiInterface)
        {
        }

        public SuspendWorkspaceController(ISuspendWorkspace pGuiInterface, SuspendWorkspaceFormInfo pFormInfo)
            : base (pGuiInterface, pFormInfo)
        {
        }
        
        #endregion
        
        #region IController implementation

        protected override void initialise()
        {
            _GuiInterface.load += _GuiInterface_load;
            _GuiInterface.cancelClicked += btnCancel_Click;
            _GuiInterface.suspendWorkspaceClicked += btnSuspendWorkspace_Click;
            _GuiInterface.closed += _GuiInterface_closed;
        }

        void _GuiInterface_closed(IForm sender)
        {
            // Every handler, including this one, is detached, so a closed form no longer calls
            // back into the controller.
            _GuiInterface.load -= _GuiInterface_load;
            _GuiInterface.cancelClicked -= btnCancel_Click;
            _GuiInterface.suspendWorkspaceClicked -= btnSuspendWorkspace_Click;
            _GuiInterface.closed -= _GuiInterface_closed;
        }

        void _GuiInterface_load()
        {
            // A null account means no logged-on account has permissions for the workspace. The
            // error is reported, the form closes, and the return skips filling in the account and
            // label.
            _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(MyFormInfo.Workspace);

            if (_objAccount == null)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.NoPermissionsForWorkspace, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + MyFormInfo.Workspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!");
                _GuiInterface.SetMessage(LogCode.NoPermissionsForWorkspace, GUIKnightRiderType.Processing);
                _GuiInterface.Close();
                return;
            }

            _GuiInterface.SetAccount(_objAccount.Email);

            _GuiInterface.SetWorkspaceLabel(MyFormInfo.Workspace.Label);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Button Click: Cancel
        /// </summary>
        private void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Button Click: Suspend and Logoff
        /// </summary>
        private void btnSuspendWorkspace_Click()
        {
            // The progress message is shown before the work starts and is cleared just before the
            // form closes.
            _GuiInterface.SetMessage(GUIMessageCode.SuspendingWorkspace, GUIKnightRiderType.Unmount);

            // Logoff all ACLs
            WorkspaceTask.getInstance().Close(MyFormInfo.Workspace);

            List<Account> accounts = AccountFactory.getLoggedOnAccountsByWorkspace(MyFormInfo.Workspace);

            List<Acl> updatedAcls = new List<Acl>();

            foreach (Account account in accounts)
            {
                Acl acl = AclFactory.getByAccountAndWorkspace(account, MyFormInfo.Workspace);

                // Only Active ACLs become Disabled. ACLs with any other status are left as they
                // are but still go into the update list.
                if (acl.Status == AclState.Active) acl.Status = AclState.Disabled;

                updatedAcls.Add(acl);
            }

            // All the ACLs are saved in a single update call after the loop.
            AclFactory.Update(updatedAcls);

            log.Info(string.Format("Fileserver {0} ({1}) has been suspended for all Logged On Accounts.", MyFormInfo.Workspace.Label, MyFormInfo.Workspace.Name));

            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        #endregion
    }
}
