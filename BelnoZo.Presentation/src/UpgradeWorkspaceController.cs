/*
 * Runs the dialog that turns a workspace into a team fileserver. The upgrade click sends an
 * upgrade pipe request with the logged-on account that has the highest permissions for the
 * workspace. The reply either closes the dialog or shows the error. A workspace that is already a
 * fileserver is reported and the dialog closes on load. Handlers wired in initialise are removed
 * again when the form closes.
 */
using System;
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.ErrorReporting;
using BelnoZo.Business.Pipe.PipeTasks;

namespace BelnoZo.Presentation
{
    public class UpgradeWorkspaceController : BaseController<IUpgradeWorkspace, UpgradeWorkspaceFormInfo>
        
    {
        public UpgradeWorkspaceController(IUpgradeWorkspace pGuiInterface)
            : base(pGuiInterface)
        {
        }
        public UpgradeWorkspaceController(IUpgradeWorkspace pGuiInterface, UpgradeWorkspaceFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        protected override void initialise()
        {
            _GuiInterface.load+=new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.upgradeClicked += new ClickEventHandler(btnUpgrade_Click);
            _GuiInterface.cancelClicked += new ClickEventHandler(_GuiInterface_cancelClicked);
            _GuiInterface.learnMoreClicked += new ClickEventHandler(_GuiInterface_learnMoreClicked);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);

            // The label is set during initialise, before the load event, so it does not wait for
            // the form to load.
            _GuiInterface.SetFileserverLabel(_FormInfo.Workspace.Label);
        }

        private void _GuiInterface_load()
        {
            // The upgrade target is WorkspaceType.FILESERVER, so a workspace already of that type
            // has nothing to upgrade; it is reported and the dialog closes.
            if(_FormInfo.Workspace.Type == WorkspaceType.FILESERVER)
            {
                ErrorReporter.report(LogCode.MISC_EVENT, String.Format("This should never happen: Attempted to upgrade Workspace {0}, but it's already a Team Fileserver!", _FormInfo.Workspace.Label), false);
                _GuiInterface.Close();
            }
        }

        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.upgradeClicked -= new ClickEventHandler(btnUpgrade_Click);
            _GuiInterface.cancelClicked -= new ClickEventHandler(_GuiInterface_cancelClicked);
            _GuiInterface.learnMoreClicked -= new ClickEventHandler(_GuiInterface_learnMoreClicked);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_learnMoreClicked()
        {
            BrowseTo(Settings.ProductURL);
        }

        void _GuiInterface_cancelClicked()
        {
            _GuiInterface.Close();
        }

        private void btnUpgrade_Click()
        {
            // The progress message shows before the checks and is replaced by an error message if
            // no request can be sent.
            _GuiInterface.SetMessage(GUIMessageCode.UPGRADE_WORKSPACE_PROGRESS, GUIKnightRiderType.NONE);
            if (_FormInfo.Workspace.OwnerLoggedOn)
            {
                // With the owner logged on, an account with permissions is expected. A null result
                // is reported as an error and shown to the user as missing permissions.
                Account account = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(_FormInfo.Workspace);
                if (account != null)
                {
                    UpgradeWorkspacePipeTask pipeTask = new UpgradeWorkspacePipeTask(account, _FormInfo.Workspace, WorkspaceType.FILESERVER);
                    // The result arrives asynchronously in
                    // UpgradeWorkspacePipeTask_OnPipeMsgHandled.
                    pipeTask.OnPipeMsgHandled += new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(UpgradeWorkspacePipeTask_OnPipeMsgHandled);
                    pipeTask.SendAsync();
                }
                else
                {
                    ErrorReporter.report(LogCode.UPGRADE_WORKSPACE_FAILED_NO_PERMISSIONS, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + _FormInfo.Workspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!", true);
                    _GuiInterface.SetMessage(LogCode.UPGRADE_WORKSPACE_FAILED_NO_PERMISSIONS, GUIKnightRiderType.SIMPLE);
                }
            }
            else
            {
                // Without the owner logged on, the same no-permissions message is shown, but
                // nothing is reported.
                _GuiInterface.SetMessage(LogCode.UPGRADE_WORKSPACE_FAILED_NO_PERMISSIONS, GUIKnightRiderType.SIMPLE);

            }
        }

        private void UpgradeWorkspacePipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<DefaultPipeMsgResponse> e)
        {
            if (e.Response.Success)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else
            {
                // On failure the pipe response's own code and description are shown, and the
                // dialog stays open for another try.
                _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.SIMPLE, e.Response.Description);
            }
        }
    }
}
