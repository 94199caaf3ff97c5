/*
 * Runs a dialog for creating a workspace. On load it fills the view with unused drive letters and
 * logged-on accounts and sets up a one-shot timer. Each label edit clears the label's validity and
 * restarts that timer, so the server checks the label one second after typing stops. An OK click
 * only goes ahead after a successful check, and then chains asynchronous API tasks: create the
 * vault, fetch its fileserver info, build the local workspace, replica type, owner permission and
 * mapping, then fetch permissions and switch to the dashboard. Each task handler detaches itself
 * from its task once it runs.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using System.Timers;
using Client.Workspace.Enums;

namespace BelnoZo.Presentation
{
    public class CreateWorkspaceController : BaseController<ICreateWorkspace, CreateWorkspaceFormInfo>
    {
        /// <summary>
        /// One-shot delay timer for label checks: it is created in load and disposed in closed, so
        /// closed expects load to have run first.
        /// </summary>
        private System.Timers.Timer _tmrWorkspaceLabelCheck;
        /// <summary>
        /// True only after the server has confirmed the label that the view currently shows; every
        /// label edit sets it back to false.
        /// </summary>
        private bool _blnValidLabel = false;
        /// <summary>
        /// Account chosen on OK, reused by the fileserver-info, permission and permissions-fetch
        /// steps that follow vault creation.
        /// </summary>
        private Account _objAccount;
        private string _strDriveLetter;
        
        public CreateWorkspaceController(ICreateWorkspace pGuiInterface)
            : base(pGuiInterface)
        {

        }
        public CreateWorkspaceController(ICreateWorkspace pGuiInterface, CreateWorkspaceFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {

        }

        /// <summary>
        /// Only three view events are hooked here; labelChanged is hooked in load after the timer
        /// exists, because its handler uses the timer.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.okClicked += new CreateWorkspaceOkClicked(_GuiInterface_okClicked);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Undoes every subscription made in initialise and load, including this handler's own, and
        /// disposes the timer.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            _tmrWorkspaceLabelCheck.Elapsed -= new ElapsedEventHandler(_tmrWorkspaceLabelCheck_Elapsed);
            _tmrWorkspaceLabelCheck.Dispose();

            _GuiInterface.labelChanged -= new LabelChangedEventHandler(_GuiInterface_labelChanged);
            _GuiInterface.okClicked -= new CreateWorkspaceOkClicked(_GuiInterface_okClicked);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_load()
        {
            // Copied into a list so the count can be checked; an empty list still goes to the
            // view, together with a warning.
            var unusedDrives = new List<string>(Utilities.Drive.getUnusedDrives());
            if (unusedDrives.Count == 0)
            {
                _GuiInterface.SetMessage(GUIMessageCode.NO_DRIVE_LETTERS_AVAILABLE_FOR_MAPPING, GUIKnightRiderType.Warning);
            }

            _GuiInterface.SetUnusedDriveLetters(unusedDrives);
            _GuiInterface.SetAccounts(AccountFactory.GetLoggedOnAccountEmails());

            _tmrWorkspaceLabelCheck = new Timer();
            // With AutoReset false the timer fires once per Start, which lets labelChanged restart
            // the countdown on every keystroke.
            _tmrWorkspaceLabelCheck.AutoReset = false;
            _tmrWorkspaceLabelCheck.Interval = 1000;
            _tmrWorkspaceLabelCheck.Elapsed += new ElapsedEventHandler(_tmrWorkspaceLabelCheck_Elapsed);

            // Hooked only after the timer has been created, since the handler calls Stop and Start
            // on it.
            _GuiInterface.labelChanged += new LabelChangedEventHandler(_GuiInterface_labelChanged);
            _GuiInterface.SetDriveTypeOptionEnabled(Settings.AllowImportAsWebDrive);

            // Activated last, after drive letters, accounts, timer and drive-type option are all
            // in place.
            _GuiInterface.activate();
        }

        private void _GuiInterface_okClicked(string pAccount, string pLabel, string pDriveLetter)
        {
            // Blocks OK while the label is unchecked, pending or rejected, and shows the
            // label-used message whatever the reason.
            if (_blnValidLabel == false)
            {
                _GuiInterface.SetMessage(LogCode.DORNEVIO_WORKSPACE_LABEL_USED, GUIKnightRiderType.Error);
                return;
            }

            if (String.IsNullOrEmpty(pDriveLetter))
            {
                _GuiInterface.SetMessage(GUIMessageCode.NO_DRIVE_LETTERS_AVAILABLE_FOR_MAPPING, GUIKnightRiderType.Warning);
                return;
            }

            // Progress indicator is shown before the asynchronous chain starts; later steps
            // replace it with an error or close the dialog.
            _GuiInterface.SetMessage(GUIMessageCode.CREATE_WORKSPACE_PROGRESS, GUIKnightRiderType.Round);

            _objAccount = AccountFactory.getByEmail(pAccount);
            _strDriveLetter = pDriveLetter;

            // Only the account and label go to vault creation; the drive letter is used later, by
            // setup.
            var objTask = ApiTaskFactory.getInstance().CreateVaultApiTask(_objAccount, pLabel);
            objTask.OnApiMsgHandled += new BaseApiTask<CreateVaultApiResponse>.ApiMsgHandledEventHandler(objTask_OnCreateVaultApiMsgHandled);
            objTask.sendAsync();
        }


        private void _GuiInterface_labelChanged(string strVaultName)
        {
            // Stop then Start restarts the one-second countdown: typing "a", "b", "c" within a
            // second gives a single check, one second after "c".
            _tmrWorkspaceLabelCheck.Stop();
            _blnValidLabel = false;

            _GuiInterface.SetValidationStatus(GUIValidationStatus.Unkown);

            // Proposes a drive for the new label; if the proposal is fixed, the view gets that
            // drive as a fixed choice.
            var proposedDriveMapping = DriveMappingHandler.getSingleProposal(strVaultName, String.Empty);
            var proposedDriveType = DriveTypeHandler.getDriveTypeForLabel(strVaultName);

            _GuiInterface.SetFixedDrive(proposedDriveMapping.IsFixed, proposedDriveMapping.Drive);
            _GuiInterface.SetDriveTypeOptionEnabled(Settings.AllowImportAsWebDrive);
            // When the drive type is fixed, the non-cached flag is true only if the proposed type
            // is DRIVE_NOT_CACHED; otherwise the view's current choice is passed back unchanged.
            _GuiInterface.SetDriveType(proposedDriveType.IsFixed, proposedDriveType.IsFixed ? proposedDriveType.DriveType == VirtualDriveImportOptions.DRIVE_NOT_CACHED : _GuiInterface.GetUseNonCachedDriveType());

            _tmrWorkspaceLabelCheck.Start();
        }

        private void _tmrWorkspaceLabelCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            _tmrWorkspaceLabelCheck.Stop();
            // Idle marks a check in progress, between the Unkown state set on edit and the Success
            // or Fail state set by the response.
            _GuiInterface.SetValidationStatus(GUIValidationStatus.Idle);

            // Checks the label the view shows when the timer fires, not the value passed to the
            // last labelChanged call.
            IApiTask<CheckFileserverLabelApiResponse> objTask = ApiTaskFactory.getInstance().CheckFileserverLabelApiTask(_GuiInterface.GetFileserverLabel());
            objTask.OnApiMsgHandled += new BaseApiTask<CheckFileserverLabelApiResponse>.ApiMsgHandledEventHandler(objTask_OnApiMsgHandled);
            objTask.sendAsync();
        }

        private void objTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckFileserverLabelApiResponse> e)
        {
            (sender as IApiTask<CheckFileserverLabelApiResponse>).OnApiMsgHandled -= new BaseApiTask<CheckFileserverLabelApiResponse>.ApiMsgHandledEventHandler(objTask_OnApiMsgHandled);

            if (e.Response.Success)
            {
                // Guards against edits made while the request was in flight: if "abc" was checked
                // but the view now shows "abcd", labelChanged runs again and restarts the
                // countdown instead of marking the label valid.
                if (e.Response.FileserverLabel.Equals(_GuiInterface.GetFileserverLabel()))
                {
                    _GuiInterface.SetValidationStatus(GUIValidationStatus.Success);
                    _blnValidLabel = true;
                }
                else
                {
                    _GuiInterface_labelChanged(_GuiInterface.GetFileserverLabel());
                }
            }
            else
            {
                // Set before the switch, so every failure status, the default case included,
                // leaves the status at Fail.
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Fail);

                // Known statuses map to specific messages; any other status passes the server's
                // status and message through to the view.
                switch (e.Response.Status)
                {
                    case 3801:
                        _GuiInterface.SetMessage(LogCode.FILESERVER_LABEL_FORBIDDEN, GUIKnightRiderType.Error);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.Fail);
                        break;

                    case 3806:
                        _GuiInterface.SetMessage(LogCode.FILESERVER_TOO_SHORT, GUIKnightRiderType.Error);
                        break;

                    case 4027:
                        _GuiInterface.SetMessage(LogCode.FILESERVER_LABEL_TOO_LONG, GUIKnightRiderType.Error);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.Fail);
                        break;

                    case 4019:
                        _GuiInterface.SetMessage(LogCode.FILESERVER_LABEL_BAD_CHARACTERS, GUIKnightRiderType.Error);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.Fail);
                        break;

                    case 4020:
                        _GuiInterface.SetMessage(LogCode.DORNEVIO_WORKSPACE_LABEL_USED, GUIKnightRiderType.Error);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.Fail);
                        break;

                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error, e.Response.Message);
                        break;
                }
            }
        }

        public void objTask_OnCreateVaultApiMsgHandled(object sender, ApiMsgHandledEventArgs<CreateVaultApiResponse> e)
        {
            (sender as IApiTask<CreateVaultApiResponse>).OnApiMsgHandled -= new BaseApiTask<CreateVaultApiResponse>.ApiMsgHandledEventHandler(objTask_OnCreateVaultApiMsgHandled);

            // The vault's FileserverName from this response identifies which fileserver's info is
            // fetched next.
            if (e.Response.Success)
            {
                var objTask = ApiTaskFactory.getInstance().CreateGetFileserverInfoApiTask(_objAccount, e.Response.FileserverName, false);
                objTask.OnApiMsgHandled += new BaseApiTask<GetFileserverInfoApiResponse>.ApiMsgHandledEventHandler(objTask_GetFileserverInfoApiMsgHandled);
                objTask.sendAsync();
            }
            else
            {
                // Here status 4018 gives the too-long message, while the label-check handler uses
                // 4027 for it.
                switch (e.Response.Status)
                {
                    case 4018:
                        _GuiInterface.SetMessage(LogCode.FILESERVER_LABEL_TOO_LONG, GUIKnightRiderType.Error);
                        break;

                    case 4019:
                        _GuiInterface.SetMessage(LogCode.FILESERVER_LABEL_BAD_CHARACTERS, GUIKnightRiderType.Error);
                        break;

                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error, e.Response.Message);
                        break;
                }
            }
        }

        private VirtualDriveImportOptions getCachedDriveType()
        {
            return Business.VirtualDrive.vDriveFactory.autoDetect();
        }

        private VirtualDriveImportOptions getNonCachedDriveType()
        {
            return VirtualDriveImportOptions.DRIVE_NOT_CACHED;
        }

        /// <summary>
        /// Third step of the chain: turns the server's fileserver XML into a local workspace, then
        /// sets up and opens it.
        /// </summary>
        public void objTask_GetFileserverInfoApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserverInfoApiResponse> e)
        {
            (sender as IApiTask<GetFileserverInfoApiResponse>).OnApiMsgHandled -= new BaseApiTask<GetFileserverInfoApiResponse>.ApiMsgHandledEventHandler(objTask_GetFileserverInfoApiMsgHandled);
            if (e.Response.Success)
            {
                Workspace objWorkspace = WorkspaceTask.getInstance().CreateFromXml(e.Response.ResponseXML, _objAccount);

                // Both settings can be on; the second block then overwrites the replica type, so
                // with both true the final type is cached or non-cached, not folder sync.
                if (Settings.AllowFolderSync)
                {
                    var localReplica = LocalReplicaFactory.getByWorkspace(objWorkspace);
                    localReplica.Type = VirtualDriveImportOptions.FOLDER_SYNC_REPLICA;
                    LocalReplicaFactory.Update(localReplica);
                }

                if (Settings.AllowImportAsWebDrive)
                {
                    var localReplica = LocalReplicaFactory.getByWorkspace(objWorkspace);
                    // The non-cached choice comes from the view at this moment; otherwise the
                    // cached type is chosen by auto-detection.
                    localReplica.Type = _GuiInterface.GetUseNonCachedDriveType() ? getNonCachedDriveType() : getCachedDriveType();
                    LocalReplicaFactory.Update(localReplica);
                }

                // This is a new workspace we should always be the owner
                Permission objPermission = PermissionFactory.CreateNew(objWorkspace.ID, _objAccount.ID, "");
                // The creating account gets full access, every Allow flag and Admin status.
                objPermission.AccessType = WorkspaceAccessType.FULL;
                objPermission.AllowEmail2Folder = true;
                objPermission.AllowFolderLink = true;
                objPermission.AllowInvite = true;
                objPermission.AllowWidget = true;
                objPermission.Status = "Admin";
                PermissionFactory.Update(objPermission);

                // The drive letter is read from the view again at setup time.
                WorkspaceTask.getInstance().setup(objWorkspace, _GuiInterface.GetSelectedDriveLetter());

                WorkspaceTask.getInstance().Open(objWorkspace, true);

                // Last step: fetches the workspace's permissions from the server, and its result
                // decides whether the dialog closes.
                var objTask = ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(_objAccount, objWorkspace, null);
                objTask.OnApiMsgHandled += new BaseApiTask<GetPermissionsApiResponse>.ApiMsgHandledEventHandler(getPermissionApiTask_OnApiMsgHandled);
                objTask.sendAsync();
            }
            else
            {
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error, e.Response.Message);
            }
        }

        private void getPermissionApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetPermissionsApiResponse> e)
        {
            if (e.Response.Success)
            {
                // On success the dashboard is shown before this dialog closes; closing fires
                // closed, which removes the handlers and disposes the timer.
                GUIManager.show(new DashboardFormInfo());
                
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else
            {
                // On failure the dialog stays open with the server's status and message shown.
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error, e.Response.Message);
            }
        }
    }
}
