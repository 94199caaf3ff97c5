/*
 * Drives the form that turns a local folder into a virtual drive for a workspace, either an
 * existing inactive one or a newly created one. On load it fills in the logged-on accounts and
 * inactive workspaces and checks the folder. Editing the new label restarts a one-second timer
 * whose expiry asks the server whether the label is free. Creating a new workspace chains three
 * asynchronous API calls (create, fetch file-server info, fetch permissions), and each callback
 * unsubscribes itself and starts the next. The account is shared between these callbacks through
 * _objAccount, and both paths close the form in ActivateDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using ErrorHandling;
using BelnoZo.Branding;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation
{
    public class CreateDirectoryController : BaseController<ICreateDirectory, CreateDirectoryFormInfo>
    {
        /// <summary>
        /// Set in MyGui_createClicked before the create request and read by the later callbacks, so
        /// the whole chain uses the account chosen when Create was pressed.
        /// </summary>
        private Account _objAccount;

        /// <summary>
        /// One-shot debounce timer for the label check, restarted by every label change.
        /// </summary>
        private System.Timers.Timer _tmrWorkspaceLabelCheck;

        #region constructors

        public CreateDirectoryController(ICreateDirectory pGuiInterface) : base(pGuiInterface)
        {
        }

        public CreateDirectoryController(ICreateDirectory pGuiInterface, CreateDirectoryFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
        }

        #endregion

        protected override void initialise()
        {
            #region check label timer

            _tmrWorkspaceLabelCheck = new Timer();
            // With AutoReset false, each Start fires once. With the 1000 ms interval, label edits
            // at 0, 400 and 700 ms lead to a single check at about 1700 ms.
            _tmrWorkspaceLabelCheck.AutoReset = false;
            _tmrWorkspaceLabelCheck.Interval = 1000;
            _tmrWorkspaceLabelCheck.Elapsed += _tmrWorkspaceLabelCheck_Elapsed;

            #endregion

            MyGui.closed += MyGui_closed;
            MyGui.closedWithReason += MyGui_closedWithReason;
            MyGui.closing += MyGui_closing;
            MyGui.escapePressed += MyGui_escapePressed;
            MyGui.load += MyGui_load;

            MyGui.createClicked += MyGui_createClicked;
            MyGui.vaultLabelChanged += MyGui_vaultLabelChanged;

            // Status starts as Checking. The timer is started only by a label change, not here.
            MyGui.ValidationStatus = GUIValidationStatus.Checking;
            MyGui.DirectoryPath = MyFormInfo.Path;
            // The suggested label is the folder's last path segment, so C:\Work\Projects gives
            // Projects. A path ending in a separator gives an empty label.
            MyGui.NewVaultLabel = Path.GetFileName(MyFormInfo.Path);
            MyGui.AllowWorkspaceCreation = Settings.EnableWorkspaceCreation;
        }

        /// <summary>
        /// The timer has no SynchronizingObject, so this runs on a thread-pool thread and touches
        /// MyGui from there.
        /// </summary>
        private void _tmrWorkspaceLabelCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            _tmrWorkspaceLabelCheck.Stop();

            MyGui.ValidationStatus = GUIValidationStatus.NotChecking;
            // The label is read at expiry, so the check uses the text after the last edit.
            IApiTask<CheckFileserverLabelApiResponse> checkApiTask = ApiTaskFactory.getInstance().CheckFileserverLabelApiTask(MyGui.NewVaultLabel);
            checkApiTask.OnApiMsgHandled += CheckFileserverLabelApiTask_OnApiMsgHandled;
            checkApiTask.sendAsync();
        }

        private void CheckFileserverLabelApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckFileserverLabelApiResponse> e)
        {
            // The handler detaches itself, so the finished task no longer calls back into this
            // controller.
            IApiTask<CheckFileserverLabelApiResponse> checkApiTask = (sender as IApiTask<CheckFileserverLabelApiResponse>);
            checkApiTask.OnApiMsgHandled -= CheckFileserverLabelApiTask_OnApiMsgHandled;

            if (e.Response.Success)
            {
                // The server echoes the label it found free. If it is the one entered, that label
                // is valid. A different label means the text changed during the request, so
                // checking starts again.
                if (e.Response.FileserverLabel.Equals(_GuiInterface.NewVaultLabel))
                {
                    MyGui.ValidationStatus = GUIValidationStatus.Valid;
                }
                else
                {
                    // Goes through the change handler rather than sending directly, so the recheck
                    // waits the same one second as a typed edit.
                    MyGui_vaultLabelChanged();
                }
            }
            else
            {
                MyGui.ValidationStatus = GUIValidationStatus.Invalid;

                // Several server codes are shown under a different log code. The not-licensed and
                // device-limit file-server codes and the vault-name-exists code each map to their
                // own message, and any other code is shown with the server's own message text.
                switch (e.Response.Status)
                {
                    case (int)LogCode.VaultLabelLengthError:
                        MyGui.SetMessage(LogCode.VaultLabelLengthError, GUIKnightRiderType.Static);
                        break;
                    case (int)LogCode.VaultLabelCharactersError:
                        MyGui.SetMessage(LogCode.VaultLabelCharactersError, GUIKnightRiderType.Static);
                        break;
                    case (int)LogCode.GetFilerserverInfo_ServerNotLicenced:
                        MyGui.SetMessage(LogCode.VaultLabelNotAllowedError, GUIKnightRiderType.Static);
                        break;
                    case (int)LogCode.CreateVault_VaultNameExists:
                        MyGui.SetMessage(LogCode.VaultNameNotAllowedError, GUIKnightRiderType.Static);
                        break;
                    case (int)LogCode.GetFilerserverInfo_DeviceLimitReached:
                        MyGui.SetMessage(LogCode.DeviceLimitReachedError, GUIKnightRiderType.Static);
                        break;
                    default:
                        MyGui.SetMessage(e.Response.Status, GUIKnightRiderType.Static, e.Response.Message);
                        break;
                }
            }
        }

        private void MyGui_vaultLabelChanged()
        {
            _tmrWorkspaceLabelCheck.Stop();
            _GuiInterface.ValidationStatus = GUIValidationStatus.Checking;
            _tmrWorkspaceLabelCheck.Start();
        }

        /// <summary>
        /// With UseExisting, the selected inactive workspace is looked up by name and activated at
        /// once. Otherwise a new workspace is first created on the server, and activation happens
        /// later in the callback chain.
        /// </summary>
        private void MyGui_createClicked()
        {
            if (MyGui.UseExisting == true)
            {
                _GuiInterface.SetMessage(GUIMessageCode.PleaseWaitCreatingVirtualDrive, GUIKnightRiderType.Rhyme);
                ActivateDirectory(WorkspaceFactory.getByName(MyGui.VaultName));
            }
            else
            {
                _GuiInterface.SetMessage(GUIMessageCode.PleaseWaitCreatingWorkspaceAndVirtualDrive, GUIKnightRiderType.Rhyme);

                _objAccount = AccountFactory.getByEmail(MyGui.AccountEmail);
                IApiTask<CreateVaultApiResponse> createVaultApiTask = ApiTaskFactory.getInstance().CreateVaultApiTask(_objAccount, MyGui.NewVaultLabel);
                createVaultApiTask.OnApiMsgHandled += CreateVault_OnApiMsgHandled;
                createVaultApiTask.sendAsync();
            }
        }

        /// <summary>
        /// First link of the creation chain. On success, the returned file-server name is used to
        /// fetch that server's full description for the same account.
        /// </summary>
        private void CreateVault_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CreateVaultApiResponse> e)
        {
            IApiTask<CreateVaultApiResponse> createVaultApiTask = (sender as IApiTask<CreateVaultApiResponse>);
            createVaultApiTask.OnApiMsgHandled -= CreateVault_OnApiMsgHandled;

            if (e.Response.Success)
            {
                IApiTask<GetFileserverInfoApiResponse> getFileserverInfoApiTask = ApiTaskFactory.getInstance().CreateGetFileserverInfoApiTask(_objAccount, e.Response.FileserverName, false);
                getFileserverInfoApiTask.OnApiMsgHandled += GetFilerserverInfo_OnApiMsgHandled;
                getFileserverInfoApiTask.sendAsync();
            }
            else
            {
                MyGui.ClearMessage();
                // The waiting message is cleared before an error is shown. The label-exists and
                // name-exists codes get the local not-allowed messages.
                switch (e.Response.Status)
                {
                    case (int)LogCode.CreateVault_VaultLabelExists:
                        _GuiInterface.SetMessage(LogCode.VaultLabelNotAllowedError, GUIKnightRiderType.Static);
                        break;
                    case (int)LogCode.CreateVault_VaultNameExists:
                        _GuiInterface.SetMessage(LogCode.VaultNameNotAllowedError, GUIKnightRiderType.Static);
                        break;
                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Static, e.Response.Message);
                        break;
                }
            }
        }

        private void GetFilerserverInfo_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserverInfoApiResponse> e)
        {
            IApiTask<GetFileserverInfoApiResponse> getFileserverInfoApiTask = (sender as IApiTask<GetFileserverInfoApiResponse>);
            getFileserverInfoApiTask.OnApiMsgHandled -= GetFilerserverInfo_OnApiMsgHandled;

            if (e.Response.Success)
            {
                // Builds the local workspace from the returned XML for the shared account. Its
                // replica is then set to create an empty folder when none exists and saved.
                Workspace createdWorkspace = WorkspaceTask.getInstance().CreateFromXml(e.Response.ResponseXML, _objAccount);
                LocalReplica createdReplica = LocalReplicaFactory.getByWorkspace(createdWorkspace);

                createdReplica.Type = Client.Workspace.Enums.VirtualDriveImportOptions.CreateEmptyIfNotExists;

                LocalReplicaFactory.Update(createdReplica);

                // Stores a local permission record that makes the account the workspace's owner,
                // with invite, link, widget and email-to-folder rights, before the server's own
                // permission list is fetched.
                Permission p = PermissionFactory.CreateNew(createdWorkspace.ID, _objAccount.ID, "");
                p.AccessType = WorkspaceAccessType.Owner;
                p.AllowEmail2Folder = true;
                p.AllowFolderLink = true;
                p.AllowInvite = true;
                p.AllowWidget = true;
                p.Status = "Admin";
                PermissionFactory.Update(p);

                // ActivateDirectory closes the form; the permission request still goes out
                // afterwards, so its callback does not close the form again.
                ActivateDirectory(createdWorkspace);

                // Runs whether or not activation succeeded, unlike the mark made inside
                // ActivateDirectory.
                Shell.Provider.MarkAsFreshImport(createdWorkspace);

                IApiTask<GetPermissionsApiResponse> getPermissionApiTask = ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(_objAccount, createdWorkspace);
                getPermissionApiTask.OnApiMsgHandled += GetPermissionApiTask_OnApiMsgHandled;
                getPermissionApiTask.sendAsync();
                
            }
            else
            {
                // A failed info request clears the waiting message and shows the server's status
                // and message. No workspace is created locally in that case.
                MyGui.ClearMessage();
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Static, e.Response.Message);
            }
        }

        private void GetPermissionApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetPermissionsApiResponse> e)
        {
            IApiTask<GetPermissionsApiResponse> getPermissionApiTask = (sender as IApiTask<GetPermissionsApiResponse>);
            getPermissionApiTask.OnApiMsgHandled -= GetPermissionApiTask_OnApiMsgHandled;

            if (e.Response.Success)
            {
                // Opens the dashboard once the permission list is fetched. The directory form was
                // already closed earlier in the chain.
                GUIManager.show(new DashboardFormInfo());
            }
            else
            {
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Static, e.Response.Message);
            }
        }

        /// <summary>
        /// Checks explicit and inherited rules for every identity, not only the current user. A
        /// rule counts only if it holds all bits of FileSystemRights.Write, so a rule granting just
        /// WriteData is ignored. Any counted Deny rule returns false at once; otherwise the result
        /// is true when at least one counted Allow rule exists.
        /// </summary>
        private bool CheckFolderPermission(string folderPath)
        {
            DirectoryInfo di = new DirectoryInfo(folderPath);
            DirectorySecurity acl = di.GetAccessControl();
            if (acl == null)
            {
                return false;
            }

            AuthorizationRuleCollection arc = acl.GetAccessRules(true, true, typeof(SecurityIdentifier));
            if (arc == null)
            {
                return false;
            }

            bool allow = false;
            foreach (FileSystemAccessRule rule in arc)
            {
                if ((FileSystemRights.Write & rule.FileSystemRights) == FileSystemRights.Write)
                {
                    if (rule.AccessControlType == AccessControlType.Allow)
                    {
                        allow = true;
                    }
                    else if (rule.AccessControlType == AccessControlType.Deny)
                    {
                        return false;
                    }
                }
            }
            return allow;
        }

        /// <summary>
        /// Paths starting with the user's local or roaming application-data folder are rejected by
        /// IsOnValidPath.
        /// </summary>
        private IEnumerable<string> NotAllowedFolders
        {
            get
            {
                yield return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                yield return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        private IEnumerable<DriveType> AllowedDriveTypes
        {
            get
            {
                yield return DriveType.Fixed;
            }
        }

        /// <summary>
        /// Applies three checks in order: write access, not under an application-data folder, and
        /// on a fixed drive. Network and removable drives therefore fail.
        /// </summary>
        private bool IsOnValidPath(string path)
        {
            if (!CheckFolderPermission(path))
            {
                return false;
            }

            if (NotAllowedFolders.Any(naf => path.StartsWith(naf)))
            {
                return false;
            }

            DirectoryInfo dir = new DirectoryInfo(path);
            // The drive is taken from the path's root, for example D:\ for D:\Data\Sync.
            DriveInfo drv = new DriveInfo(dir.Root.FullName);
            if (!AllowedDriveTypes.Contains(drv.DriveType))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The form is cleared and closed whether or not activation succeeded. Opening the
        /// workspace and marking it as a fresh import happen only when activateDirectory returns
        /// true.
        /// </summary>
        private void ActivateDirectory(Workspace workspace)
        {
            if (WorkspaceTask.getInstance().activateDirectory(workspace, MyFormInfo.Path)) 
            {
                WorkspaceTask.getInstance().Open(workspace);
                Shell.Provider.MarkAsFreshImport(workspace);
            }         
            
            MyGui.ClearMessage();
            MyGui.Close();
        }

        private void MyGui_load()
        {
            // Nothing is filled in when the controller was built without form info.
            if (MyFormInfo != null)
            {
                var emails = AccountFactory.GetLoggedOnAccountEmails();
                if (emails.Any())
                {
                    MyGui.SetLoggedOnEmails(emails);
                    // The first logged-on account is preselected. The label and name each come
                    // from the first item of their own getInActive call.
                    MyGui.AccountEmail = emails.FirstOrDefault();

                    IEnumerable<string> availableLabels = WorkspaceFactory.getInActive().Select(ws => ws.Label);
                    IEnumerable<string> availableNames = WorkspaceFactory.getInActive().Select(ws => ws.Name);

                    MyGui.SetAvailableVaults(availableLabels);
                    MyGui.VaultLabel = availableLabels.FirstOrDefault();
                    MyGui.VaultName = availableNames.FirstOrDefault();
                    MyGui.activate();

                    // The path is checked only after the form is activated and only when an
                    // account is logged on. A failing path marks the form Invalid with message
                    // code 999.
                    if (!IsOnValidPath(MyFormInfo.Path))
                    {
                        MyGui.ValidationStatus = GUIValidationStatus.Invalid;
                        MyGui.SetMessage(999, GUIKnightRiderType.Static, LocalizedStrings.IN_Path);
                        return;
                    }
                }
                else
                {
                    // With no logged-on account, the form is marked Invalid and shows the
                    // not-logged-in alert with the app's name.
                    MyGui.ValidationStatus = GUIValidationStatus.Invalid;
                    MyGui.SetMessage(999, GUIKnightRiderType.Static, string.Format(LocalizedStrings.ServicesNotLoggedInAlert, BrandSettings.AppName));
                }
            }
        }

        private void MyGui_escapePressed()
        {
            // Only forwards to the empty closed-with-reason handler. The form itself is closed by
            // the base controller's escape handler when the GUI is an IForm.
            MyGui_closedWithReason(CloseReason.SystemRequest);
        }

        private void MyGui_closing()
        {
        }

        private void MyGui_closedWithReason(CloseReason arg1)
        {
        }

        /// <summary>
        /// Detaches the lifecycle handlers added in initialise. The base controller removes its own
        /// close and escape handlers separately.
        /// </summary>
        private void MyGui_closed(IForm sender)
        {
            MyGui.closed -= MyGui_closed;
            MyGui.closedWithReason -= MyGui_closedWithReason;
            MyGui.closing -= MyGui_closing;
            MyGui.escapePressed -= MyGui_escapePressed;
            MyGui.load -= MyGui_load;
        }
    }
}
