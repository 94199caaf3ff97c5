/*
 * Drives the rename-workspace dialog. A typed label is checked locally, then against the server
 * after a pause in typing, and the rename is sent only once that check has passed. On load the
 * workspace owner must be logged on and an account must be found by the owner's email, otherwise
 * the dialog closes at once. Label edits, the timer, the check response and the rename click all
 * share _blnValidLabel. Closing the form unhooks the handlers and disposes the timer.
 */
using System;
using System.Timers;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    public class RenameWorkspaceController : BaseController<IRenameWorkspace, RenameWorkspaceFormInfo>
    {
        /// <summary>
        /// One-shot debounce timer, created in the load handler. It stays null if load closed the
        /// dialog early, which the closed handler checks for.
        /// </summary>
        private Timer _tmrWorkspaceLabelCheck;
        /// <summary>
        /// True only after the server accepted the label currently in the box; every edit resets it
        /// to false.
        /// </summary>
        private bool _blnValidLabel;
        /// <summary>
        /// Owner account found on load; the rename request is sent with it.
        /// </summary>
        private Account _objAccount;
        public RenameWorkspaceController(IRenameWorkspace pGuiInterface)
            : base(pGuiInterface)
        {
        }
        public RenameWorkspaceController(IRenameWorkspace pGuiInterface, RenameWorkspaceFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        protected override void initialise()
        {
            // labelChanged is hooked later, in load, once the timer exists, because its handler
            // stops and starts the timer.
            _GuiInterface.renameClicked += new RenameWorkspaceOkClicked(_GuiInterface_renameClicked);
            _GuiInterface.cancelClicked += new ClickEventHandler(_GuiInterface_cancelClicked);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        void _GuiInterface_closed(IForm sender)
        {
            if(_tmrWorkspaceLabelCheck != null)
            {
                _tmrWorkspaceLabelCheck.Elapsed -= new ElapsedEventHandler(_tmrWorkspaceLabelCheck_Elapsed);
                _tmrWorkspaceLabelCheck.Dispose();
            }
            _GuiInterface.labelChanged -= new LabelChangedEventHandler(_GuiInterface_labelChanged);
            _GuiInterface.renameClicked -= new RenameWorkspaceOkClicked(_GuiInterface_renameClicked);
            _GuiInterface.cancelClicked -= new ClickEventHandler(_GuiInterface_cancelClicked);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_load()
        {
            // The rename goes through the owner's account, so without the owner logged on the
            // dialog closes before anything else is set up.
            if(!_FormInfo.Workspace.OwnerLoggedOn)
            {
                _GuiInterface.Close();
                return;
            }
            _objAccount = AccountFactory.getByEmail(_FormInfo.Workspace.OwnerEmail);
            if(_objAccount == null)
            {
                _GuiInterface.Close();
                return;
            }
            // With AutoReset false the timer fires once, 1000 ms after the last Start. Each edit
            // stops and restarts it, so typing "abc" quickly leads to a single server check, for
            // "abc".
            _tmrWorkspaceLabelCheck = new Timer();
            _tmrWorkspaceLabelCheck.AutoReset = false;
            _tmrWorkspaceLabelCheck.Interval = 1000;
            _tmrWorkspaceLabelCheck.Elapsed += new ElapsedEventHandler(_tmrWorkspaceLabelCheck_Elapsed);
            _GuiInterface.labelChanged += new LabelChangedEventHandler(_GuiInterface_labelChanged);
            _GuiInterface.SetOldFileserverLabel(_FormInfo.Workspace.Label);
            _GuiInterface.activate();
        }

        void _GuiInterface_renameClicked(string pLabel)
        {
            // The loading message shows first and is replaced if the label has not been confirmed
            // yet.
            _GuiInterface.SetMessage(GUIMessageCode.LOADING,GUIKnightRiderType.NONE);
            if(!_blnValidLabel)
            {
                _GuiInterface.SetMessage(LogCode.WORKSPACE_LABEL_NOT_VALIDATED, GUIKnightRiderType.SIMPLE);
                return;
            }
            // The label is read from the form again, not taken from pLabel. The reply arrives
            // asynchronously in objRenameFileserverTask_OnApiMsgHandled.
            RenameFileserverApiTask objRenameFileserverTask = new RenameFileserverApiTask(_objAccount, _FormInfo.Workspace,_GuiInterface.GetFileserverLabel());
            objRenameFileserverTask.OnApiMsgHandled += new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(objRenameFileserverTask_OnApiMsgHandled);
            objRenameFileserverTask.sendAsync();
        }

        void _GuiInterface_cancelClicked()
        {
            _GuiInterface.Close();
        }

        private void _GuiInterface_labelChanged(string pValue)
        {
            // Stopping first discards any pending check for the previous text.
            _tmrWorkspaceLabelCheck.Stop();
            _GuiInterface.SetValidationStatus(GUIValidationStatus.BUSY);
            // Only labels that pass the local validator go on to the server. The flag is cleared
            // in both branches because the new text is not confirmed yet.
            if(WorkspaceLabelValidator.Validate(pValue))
            {
                _blnValidLabel = false;
                _tmrWorkspaceLabelCheck.Start();
            }
            else
            {
                _GuiInterface.SetValidationStatus(GUIValidationStatus.FAIL);
                _blnValidLabel = false;
            }
        }

        void _tmrWorkspaceLabelCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            _tmrWorkspaceLabelCheck.Stop();
            // Status returns to NONE while the server check for the current text is in flight.
            _GuiInterface.SetValidationStatus(GUIValidationStatus.NONE);
            CheckFileserverLabelApiTask objCheckFileserverLabelTask = new CheckFileserverLabelApiTask(_GuiInterface.GetFileserverLabel());
            objCheckFileserverLabelTask.OnApiMsgHandled += new BaseApiTask<CheckFileserverLabelApiResponse>.ApiMsgHandledEventHandler(objCheckFileserverLabelTask_OnApiMsgHandled);
            objCheckFileserverLabelTask.sendAsync();
        }

        void objCheckFileserverLabelTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckFileserverLabelApiResponse> e)
        {
            CheckFileserverLabelApiTask objCheckFileserverLabelTask = (CheckFileserverLabelApiTask)sender;
            objCheckFileserverLabelTask.OnApiMsgHandled -= new BaseApiTask<CheckFileserverLabelApiResponse>.ApiMsgHandledEventHandler(objCheckFileserverLabelTask_OnApiMsgHandled);
            // Replies for a label the user has since changed are dropped, so a late reply for
            // "abc" cannot mark "abcd" as valid.
            if(objCheckFileserverLabelTask.RequestedLabel.Equals(_GuiInterface.GetFileserverLabel()))
            {
                if(e.Response.Success)
                {
                    _blnValidLabel = true;
                    _GuiInterface.ClearMessage();
                    _GuiInterface.SetValidationStatus(GUIValidationStatus.SUCCES);
                }
                else
                {
                    // Two known failure codes map to their own log messages; any other code is
                    // shown with the server's message text.
                    switch(e.Response.Status)
                    {
                        case ApiResponseCode.INVALID_WORKSPACE_LABEL:
                            _GuiInterface.SetMessage(LogCode.INVALID_WORKSPACE_LABEL, GUIKnightRiderType.SIMPLE);
                            break;
                        case ApiResponseCode.UNABLE_TO_VALIDATE_LABEL_UNIQUENESS:
                            _GuiInterface.SetMessage(LogCode.UNABLE_TO_VALIDATE_LABEL_UNIQUENESS, GUIKnightRiderType.SIMPLE);
                            break;
                        default:
                            _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.SIMPLE, e.Response.Message);
                            break;
                    }
                    _GuiInterface.SetValidationStatus(GUIValidationStatus.FAIL);
                }
            }
        }

        protected void objRenameFileserverTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            RenameFileserverApiTask objRenameFileserverTask = (RenameFileserverApiTask)sender;
            objRenameFileserverTask.OnApiMsgHandled -= new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(objRenameFileserverTask_OnApiMsgHandled);
            if(e.Response.Success)
            {
                // The workspace is closed and reopened around the rename. On Mac the local
                // replica's preferred path is first pointed at the new label, so label Team gives
                // /Volumes/Fileservers/Team.
                WorkspaceTask.getInstance().Close(_FormInfo.Workspace);
                if(CurrentEnvironment.Platform == OSPlatform.MAC)
                {
                    LocalReplica objLocalReplica = LocalReplicaFactory.getByWorkspace(_FormInfo.Workspace);
                    if(objLocalReplica != null)
                    {
                        objLocalReplica.PreferredPath = "/Volumes/Fileservers/" + _GuiInterface.GetFileserverLabel();
                    }
                }
                WorkspaceTask.getInstance().Open(_FormInfo.Workspace);
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else
            {
                // Only the two label-related codes also set the validation status to FAIL; other
                // errors leave it as it was.
                switch(e.Response.Status)
                {
                    case ApiResponseCode.INVALID_WORKSPACE_LABEL:
                        _GuiInterface.SetMessage(LogCode.INVALID_WORKSPACE_LABEL, GUIKnightRiderType.SIMPLE);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.FAIL);
                        break;
                    case ApiResponseCode.UNABLE_TO_VALIDATE_LABEL_UNIQUENESS:
                        _GuiInterface.SetMessage(LogCode.UNABLE_TO_VALIDATE_LABEL_UNIQUENESS, GUIKnightRiderType.SIMPLE);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.FAIL);
                        break;
                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.SIMPLE, e.Response.Message);
                        break;
                }
            }
        }
    }
}
