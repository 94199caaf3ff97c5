/*
 * Runs a dialog that invites guests by email to a workspace, or to one folder path within it, on
 * behalf of a logged-on account allowed to invite there. initialise finds that account, trying the
 * path first and then the whole workspace, and subscribes to account, permission and workspace
 * factory events. These handlers close the dialog once the account, the workspace or the invite
 * right goes away, and otherwise refresh the settings. The load handler fills labels and settings
 * from the account's own permission. OK parses and checks the addresses, then sends an
 * asynchronous invite whose result handler closes the dialog or shows an error.
 */
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace BelnoZo.Presentation
{
    public class InviteNewGuestController : BaseController<IInviteNewGuest, InviteNewGuestFormInfo>
    {
        /// <summary>
        /// Shared account task used to recheck invite rights whenever accounts, permissions or
        /// workspaces change.
        /// </summary>
        private IAccountTask _objAccountTask;
        /// <summary>
        /// The inviting account. It is null when no logged-on account may invite on the path or the
        /// workspace; load and OK then stop at a warning.
        /// </summary>
        private Account _objAccount;

        public InviteNewGuestController(IInviteNewGuest pGuiInterface) : base(pGuiInterface)
        {
            //empty
        }

        public InviteNewGuestController(IInviteNewGuest pGuiInterface, InviteNewGuestFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
            //empty
        }

        protected override void initialise()
        {
            // The empty path "" asks for workspace-wide rights, used when none are found for the
            // specific folder.
            _objAccount = AccountFactory.getLoggedOnWithInvitePermissionsForWorkspace(MyFormInfo.Workspace, MyFormInfo.Path) ?? AccountFactory.getLoggedOnWithInvitePermissionsForWorkspace(MyFormInfo.Workspace, "");

            _objAccountTask = AccountTask.getInstance();

            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked += new ClickEventHandler(btnOk_Click);
            _GuiInterface.load += _GuiInterface_load;
            _GuiInterface.closed += _GuiInterface_closed;

            AccountFactory.ObjectsDeleted += AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated += AccountFactory_ObjectsUpdated;
            AccountFactory.AllObjectsDeleted += AccountFactory_AllObjectsDeleted;

            PermissionFactory.ObjectsUpdated += PermissionFactory_ObjectsUpdated;
            PermissionFactory.ObjectsDeleted += PermissionFactory_ObjectsDeleted;
            PermissionFactory.AllObjectsDeleted += PermissionFactory_AllObjectsDeleted;

            WorkspaceFactory.ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated += WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;
        }

        private void _GuiInterface_closed(IForm sender)
        {
            AccountFactory.ObjectsDeleted -= AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated -= AccountFactory_ObjectsUpdated;
            AccountFactory.AllObjectsDeleted -= AccountFactory_AllObjectsDeleted;

            WorkspaceFactory.ObjectsDeleted -= WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated -= WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.AllObjectsDeleted -= WorkspaceFactory_AllObjectsDeleted;

            PermissionFactory.ObjectsUpdated -= PermissionFactory_ObjectsUpdated;
            PermissionFactory.ObjectsDeleted -= PermissionFactory_ObjectsDeleted;
            PermissionFactory.AllObjectsDeleted -= PermissionFactory_AllObjectsDeleted;

            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked -= new ClickEventHandler(btnOk_Click);
            _GuiInterface.load -= _GuiInterface_load;
            _GuiInterface.closed -= _GuiInterface_closed;
        }

        private void _GuiInterface_load()
        {
            _GuiInterface.SetFileserverLabel(MyFormInfo.Workspace.Label);
            if (!string.IsNullOrWhiteSpace(MyFormInfo.Path))
            {
                _GuiInterface.SetFolderPath(MyFormInfo.Path);
            }

            // Without invite rights the dialog only shows a warning and keeps its settings
            // uninitialised; OK rechecks both and stops there.
            if (!Settings.AllowInviteGuests || _objAccount == null)
            {
                _GuiInterface.SetMessage(LogCode.NO_PERMISSION_TO_INVITE, GUIKnightRiderType.Warning);
            }
            else
            {
                Permission ownPermission = PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path)
                    ?? PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace);

                // The default message names the workspace label plus, when a path is set, the
                // platform separator and the path: label "Docs" with path "Reports" gives
                // "Docs\Reports" on Windows. The last argument tells the view whether a folder
                // rather than the whole workspace is shared.
                _GuiInterface.SetDefaultMessage(MyFormInfo.Workspace.Label + (string.IsNullOrWhiteSpace(MyFormInfo.Path) ? "" : string.Format("{0}{1}", Path.DirectorySeparatorChar, MyFormInfo.Path)), _objAccount.Name, !string.IsNullOrWhiteSpace(MyFormInfo.Path));
                
                // The hide flags come from global settings, not from the account's permission.
                _GuiInterface.setHideEmail2FolderSettings(Settings.HideEmail2FolderSettings);
                _GuiInterface.setHideAllowInviteSettings(Settings.HideAllowInviteSettings);
                _GuiInterface.setHideAllowWidgetSettings(Settings.HideAllowWidgetSettings);
                // UpdateSettings runs before InitSettings, so what may be edited is set before the
                // initial values. Only UpdateSettings runs again on later updates, so the user's
                // choices for invite, read-only and email-to-folder stay, while folder link and
                // widget are reset from the permission.
                UpdateSettings();
                InitSettings();
                _GuiInterface.activate();
            }
        }

        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            // A change to any account triggers the invite-rights recheck, not only a change to
            // this dialog's account.
            if (!_objAccountTask.canInviteOnWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path))
            {
                _GuiInterface.Close();
            }
        }

        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            // Closes when the deleted list holds this dialog's account, compared with Equals.
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objAccount))
                {
                    _GuiInterface.Close();
                }
            }
        }

        private void AccountFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// A permission change either closes the dialog or reapplies the editable states and the
        /// folder-link and widget values from the current own permission.
        /// </summary>
        private void PermissionFactory_ObjectsUpdated(List<Permission> arrObjects)
        {
            if (!_objAccountTask.canInviteOnWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path))
            {
                _GuiInterface.Close();
                return;
            }

            UpdateSettings();
        }

        private void PermissionFactory_ObjectsDeleted(List<Permission> arrObjects)
        {
            // Deletions only recheck the invite right; unlike updates, they do not refresh the
            // settings.
            if (!AccountTask.getInstance().canInviteOnWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path))
            {
                _GuiInterface.Close();
            }
        }

        private void PermissionFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        private void WorkspaceFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Only updates to this dialog's workspace are handled; settings are refreshed only while
        /// invite rights remain.
        /// </summary>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            if (arrObjects.Contains(MyFormInfo.Workspace))
            {
                Permission ownPermission = PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path)
                   ?? PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace);

                if (!AccountTask.getInstance().canInviteOnWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path
                    ))
                {
                    _GuiInterface.Close();
                    return;
                }
                UpdateSettings();
            }
        }

        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                // Closes when the deleted list holds this dialog's workspace, compared with
                // Equals.
                if (arrObjects[i].Equals(MyFormInfo.Workspace))
                {
                    _GuiInterface.Close();
                }
            }
        }

        private void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        private void btnOk_Click()
        {
            // A checking status is shown first; each failed check below replaces it with a warning
            // and returns without sending anything.
            _GuiInterface.SetMessage(GUIMessageCode.CHECKING_INPUT, GUIKnightRiderType.Normal);

            List<String> lstEmails = new List<string>(_GuiInterface.GetTo().Replace(" ", "").Split(new char[] { ';', ',' }));
            lstEmails.RemoveAll(s => s == "");
            string message = _GuiInterface.GetMessage();

            if (!Settings.AllowInviteGuests || _objAccount == null)
            {
                _GuiInterface.SetMessage(LogCode.NO_PERMISSION_TO_INVITE, GUIKnightRiderType.Warning);
                return;
            }
            if (lstEmails.Count == 0)
            {
                _GuiInterface.SetMessage(GUIMessageCode.NO_USERMAIL_ENTERED, GUIKnightRiderType.Warning);
                return;
            }

            bool success = true;
            // Validation stops at the first rejected address, and the warning does not say which
            // address it was.
            for (int i = 0; i < lstEmails.Count; i++)
            {
                if (!EmailValidator.Validate(lstEmails[i]))
                {
                    success = false;
                    break;
                }
            }
            if (success == false)
            {
                _GuiInterface.SetMessage(LogCode.INVALID_EMAIL_ERROR, GUIKnightRiderType.Warning);
                return;
            }

            // The guest gets read-write only when the read-only box is cleared; UpdateSettings
            // decides whether the user may clear it.
            WorkspaceAccessType guestPermission = WorkspaceAccessType.ReadOnly;
            if (!_GuiInterface.getReadOnly())
            {
                guestPermission = WorkspaceAccessType.ReadWrite;
            }

            // An empty folder path is sent as "/", which shares the whole workspace; otherwise
            // only the given path is shared.
            IApiTask<BaseApiResponse> objInviteUserApiTask = ApiTaskFactory.getInstance().CreateInviteUserApiTask(
                _objAccount
                , MyFormInfo.Workspace
                , message
                , lstEmails
                , guestPermission
                , _GuiInterface.getAllowFolderLink() //AllowFolderLink
                , _GuiInterface.getAllowWidget() //AllowWidget
                , _GuiInterface.getEmail2Folder() // mail2Folder
                , _GuiInterface.getAllowInvite()  //AllowInvite
                , string.IsNullOrWhiteSpace(MyFormInfo.Path) ? "/" : MyFormInfo.Path //Share the whole space or path
                );

            // Attaching before sendAsync means a handler is in place before any result can be
            // reported.
            objInviteUserApiTask.OnApiMsgHandled += _objInviteUserApiTask_OnApiMsgHandled;
            objInviteUserApiTask.sendAsync();
        }

        private void _objInviteUserApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            // The sender is cast to InviteUserApiTask to reach its address list. The handler
            // detaches itself, so each task reports to this controller once.
            InviteUserApiTask apiTask = (InviteUserApiTask)sender;
            apiTask.OnApiMsgHandled -= _objInviteUserApiTask_OnApiMsgHandled;

            // On success the status is cleared and the dialog closes; on failure it stays open
            // with the message, so the input can be corrected and sent again.
            if (e.Response.Success)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else //there was an error
            {
                switch (e.Response.Status)
                {
                    case (int)ApiStatus.InvalidEmailError:
                        // The invalid-address wording depends on how many addresses were sent;
                        // more than one picks the plural code.
                        if (apiTask.Emails.Count > 1)
                        {
                            _GuiInterface.SetMessage(GUIMessageCode.INVALID_EMAILS_ERROR, GUIKnightRiderType.Warning);
                        }
                        else
                        {
                            _GuiInterface.SetMessage(GUIMessageCode.INVALID_EMAIL_ERROR, GUIKnightRiderType.Warning);
                        }
                        break;

                    case (int)ApiStatus.InviteNotExistingError:
                        // This status gets a localized text; any other failure shows the server's
                        // own message with its status code.
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Warning, LocalizedStrings.getString("ApiError_InviteNotExistingAccount"));
                        break;

                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Warning, e.Response.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the initial invite, read-only and email-to-folder values from the inviter's own
        /// permission for the path or, failing that, for the workspace. It lets folder link and
        /// widget be changed only where that permission allows them, and runs once, from load.
        /// </summary>
        private void InitSettings()
        {
            Permission objPerm = PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path)
                ?? PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace);

            _GuiInterface.setAllowInvite(objPerm.AllowInvite);
            // An inviter with read-only access starts with read-only ticked.
            _GuiInterface.setReadOnly(objPerm.AccessType == WorkspaceAccessType.ReadOnly);
            _GuiInterface.setEmail2Folder(objPerm.AllowEmail2Folder);
            
            _GuiInterface.setCanChangeAllowFolderLink(objPerm.AllowFolderLink);
            _GuiInterface.setCanChangeAllowWidget(objPerm.AllowWidget);

        }

        /// <summary>
        /// Reapplies what may be changed, plus the folder-link and widget values, from the current
        /// own permission. It runs on load, on permission updates and on updates to this workspace
        /// that leave invite rights in place.
        /// </summary>
        private void UpdateSettings()
        {
            Permission objPerm = PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace, MyFormInfo.Path)
              ?? PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, MyFormInfo.Workspace);

            // Allow-invite is always editable here.
            _GuiInterface.setCanChangeAllowInvite(true);
            // Read-only can be cleared only by an inviter with read-write access, so a guest
            // cannot get more access than the inviter has.
            _GuiInterface.setCanChangeReadOnly(objPerm.AccessType == WorkspaceAccessType.ReadWrite);
            // Email-to-folder is editable only when the inviter's own permission allows it.
            _GuiInterface.setCanChangeEmail2Folder(objPerm.AllowEmail2Folder);
            
            _GuiInterface.setAllowFolderLink(objPerm.AllowFolderLink);
            _GuiInterface.setAllowWidget(objPerm.AllowWidget);
        }
    }
}
