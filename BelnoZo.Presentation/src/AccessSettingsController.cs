using System;
using System.Collections.Generic;
using Utilities;
using Utilities.ErrorReporting;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Controller for the workspace access settings form
    /// </summary>
    public class AccessSettingsController : BaseController<IAccessSettings, AccessSettingsFormInfo>
    {
        #region Private Members

        private List<User> _lstUsers;
        private Account _objAccount;
        private ChangeAccessSettingsApiTask _objChangeAccessSettingsApiTask;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for the AccessSettingsController class
        /// </summary>
        /// <param name="pGuiInterface">The GUI this controller is responsible for</param>
        public AccessSettingsController(IAccessSettings pGuiInterface) : base(pGuiInterface) { }

        /// <summary>
        /// Constructor for the AccessSettingsController class
        /// </summary>
        /// <param name="pGuiInterface">The GUI this controller is responsible for</param>
        /// <param name="pFormInfo">The form info object containing the necessary parameters for the GUI</param>
        public AccessSettingsController(IAccessSettings pGuiInterface, AccessSettingsFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        #endregion

        #region Overrides

        /// <summary>
        /// Initialises the controller once it has been initialised with a GUI interface object
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked += new ClickEventHandler(btnOK_Click);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Triggers once the GUI object is loaded and sets up any views or handlers required
        /// </summary>
        private void _GuiInterface_load()
        {
            Account objAccount = AccountFactory.getByEmail(_FormInfo.Workspace.OwnerEmail);

            // The form needs the owner's account to be logged on, since that account is the one
            // used for the later API call. If it is not, an error is shown and no members or
            // factory handlers are set up. The early return leaves _objAccount null and _lstUsers
            // unset.
            if (objAccount == null || objAccount.LogonStatus != LogonStatus.LoggedOn)
            {
                _GuiInterface.SetMessage(LogCode.AccessSettings1404, GUIKnightRiderType.knightRiderTypeNegative);
                return;
            }

            // These settings hide whole groups of rights in the form. The values are still loaded
            // and sent back unchanged.
            _GuiInterface.setHideEmail2FolderSettings(Settings.HideEmail2FolderSettings);
            _GuiInterface.setHideAllowInviteSettings(Settings.HideAllowInviteSettings);
            _GuiInterface.setHideAllowWidgetSettings(Settings.HideAllowWidgetSettings);
            // Stored only after the logon check. The update and delete handlers compare emails
            // against this account.
            _objAccount = objAccount;
            _GuiInterface.setFileserverLabel(_FormInfo.Workspace.Label);
            // The form shows "open to everyone", which is the inverse of the workspace flag that
            // limits mail-to-folder to team members.
            _GuiInterface.setOpenEmail2Folder(!_FormInfo.Workspace.Email2FolderOnlyAllowTeamMembers);
            
            _lstUsers = UserFactory.getByWorkspace(_FormInfo.Workspace);
            Dictionary<string, bool> dictProperties;
            GUIUserStatus status;
            int intCount = _lstUsers.Count;
            for (int i = 0; i < intCount; i++)
            {
                User objUser = _lstUsers[i];

                dictProperties = new Dictionary<string, bool>();
                // Key names here must match the ones read back in the OK handler and the ones used
                // by the update handler.
                dictProperties.Add("ReadOnly", GetReadOnly(objUser));
                dictProperties.Add("AllowE2F", objUser.AllowEmail2Folder);
                dictProperties.Add("AllowInvite", objUser.AllowInvite);
                dictProperties.Add("AllowFolderLink", objUser.AllowFolderLink);
                dictProperties.Add("AllowWidget", objUser.AllowWidget);

                status = GetGUIUserStatus(objUser);

                _GuiInterface.addUser(objUser.Email, objUser.Name, status, dictProperties);
            }

            #region Factory event handlers

            // Factory handlers are attached only after the user list is filled. An update that
            // arrives during loading therefore cannot add a member twice. Each one is detached
            // again in the closed handler.
            UserFactory.AllObjectsDeleted += new CachedFactory<User>.AllObjectsDeletedEventHandler(UserFactory_AllObjectsDeleted);
            UserFactory.ObjectsDeleted += new CachedFactory<User>.ObjectsDeletedEventHandler(UserFactory_ObjectsDeleted);
            UserFactory.ObjectsUpdated += new CachedFactory<User>.ObjectsUpdatedEventHandler(UserFactory_ObjectsUpdated);

            AccountFactory.AllObjectsDeleted += new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted += new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated += new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);

            WorkspaceFactory.AllObjectsDeleted += new CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted += new CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated += new CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);

            #endregion
        }

        /// <summary>
        /// Triggers once there is a change to the workspace factory object
        /// </summary>
        /// <param name="arrObjects">List of workspace factory objects that have been updated</param>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            // The owner email is compared case-insensitively with the account the form was opened
            // for. If ownership moved to another account, the form closes. Execution then still
            // goes on to refresh the label.
            if (_FormInfo.Workspace.OwnerEmail.ToLower() != _objAccount.Email.ToLower())
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }

            // Only a change to this form's own workspace refreshes the label and the
            // mail-to-folder state. Updates to other workspaces leave the form as it is.
            if (arrObjects.Contains(_FormInfo.Workspace))
            {
                _GuiInterface.setFileserverLabel(_FormInfo.Workspace.Label);
                _GuiInterface.setOpenEmail2Folder(!_FormInfo.Workspace.Email2FolderOnlyAllowTeamMembers);
            }
        }

        /// <summary>
        /// Triggers once there is a change to the account factory object
        /// </summary>
        /// <param name="arrObjects">The list of account factory objects that have been updated</param>
        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            Account objAccount = AccountFactory.getByEmail(_FormInfo.Workspace.OwnerEmail);

            // Closes when the owner account is gone, has become a different account, or is no
            // longer logged on. Emails are compared without regard to case.
            if (objAccount == null || objAccount.Email.ToLower() != _objAccount.Email.ToLower() || objAccount.LogonStatus != LogonStatus.LoggedOn)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Triggers once there is a change to the workspace factory object
        /// </summary>
        /// <param name="arrObjects">List of objects that have been deleted</param>
        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            foreach (Workspace objWorkspace in arrObjects)
            {
                // Matched by ID rather than by reference, so a deleted copy of this workspace
                // still closes the form.
                if (objWorkspace.ID == _FormInfo.Workspace.ID)
                {
                    _GuiInterface.ClearMessage();
                    _GuiInterface.Close();
                    break;
                }
            }
        }

        /// <summary>
        /// Triggers once the account factory objects have been deleted
        /// </summary>
        /// <param name="arrObjects">List of objects that have been deleted</param>
        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            foreach (Account objAccount in arrObjects)
            {
                if (objAccount.Email.ToLower().Equals(_objAccount.Email.ToLower()))
                {
                    _GuiInterface.ClearMessage();
                    _GuiInterface.Close();
                    break;
                }
            }
        }

        /// <summary>
        /// Triggers once all the workspace factory objects have been deleted
        /// </summary>
        private void WorkspaceFactory_AllObjectsDeleted()
        {
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        /// <summary>
        /// Triggers once all the account factory objects have been deleted
        /// </summary>
        private void AccountFactory_AllObjectsDeleted()
        {
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        /// <summary>
        /// Triggers once user factory objects have been updated
        /// </summary>
        /// <param name="arrObjects">List of objects that have been updated</param>
        private void UserFactory_ObjectsUpdated(List<User> arrObjects)
        {
            Dictionary<string, bool> dictProperties;
            GUIUserStatus status;

            foreach (User objUser in arrObjects)
            {
                // Only users of this workspace are taken in. A user not yet listed is added to
                // both the list and the form, so someone invited while the form is open appears
                // live.
                if (objUser.WorkspaceID == _FormInfo.Workspace.ID)
                {
                    dictProperties = new Dictionary<string, bool>();
                    dictProperties.Add("ReadOnly", GetReadOnly(objUser));
                    dictProperties.Add("AllowE2F", objUser.AllowEmail2Folder);
                    dictProperties.Add("AllowInvite", objUser.AllowInvite);
                    dictProperties.Add("AllowFolderLink", objUser.AllowFolderLink);
                    dictProperties.Add("AllowWidget", objUser.AllowWidget);

                    status = GetGUIUserStatus(objUser);

                    if (_lstUsers.Contains(objUser))
                        _GuiInterface.updateUser(objUser.Email, objUser.Name, status, dictProperties);
                    else
                    {
                        _lstUsers.Add(objUser);
                        _GuiInterface.addUser(objUser.Email, objUser.Name, status, dictProperties);
                    }
                }
            }
        }

        /// <summary>
        /// Triggers once objects have been deleted from the user factory
        /// </summary>
        /// <param name="arrObjects">List of objects that have been deleted</param>
        private void UserFactory_ObjectsDeleted(List<User> arrObjects)
        {
            // Holds the position of the matched user inside the loop. It is -1 when the user is
            // not listed.
            int index = -1;
            foreach (User objUser in arrObjects)
            {
                // Only users already listed are removed. The removal from the form comes before
                // the removal from the list, using the index found here.
                if ((index = _lstUsers.IndexOf(objUser)) != -1)
                {
                    _GuiInterface.removeUser(objUser.Email);
                    _lstUsers.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Triggers once all the user factory objects have been deleted
        /// </summary>
        private void UserFactory_AllObjectsDeleted()
        {
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        /// <summary>
        /// Triggers once the GUI is closed
        /// </summary>
        /// <param name="pObjForm">The GUI object</param>
        private void _GuiInterface_closed(IForm pObjForm)
        {
            // Every handler attached in initialise and the load handler is detached here.
            // Otherwise the static factories would keep this controller alive and go on calling
            // Close on a closed form.
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked -= new ClickEventHandler(btnOK_Click);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);

            WorkspaceFactory.AllObjectsDeleted -= new CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted -= new CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated -= new CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);

            AccountFactory.AllObjectsDeleted -= new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted -= new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated -= new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);

            UserFactory.AllObjectsDeleted -= new CachedFactory<User>.AllObjectsDeletedEventHandler(UserFactory_AllObjectsDeleted);
            UserFactory.ObjectsDeleted -= new CachedFactory<User>.ObjectsDeletedEventHandler(UserFactory_ObjectsDeleted);
            UserFactory.ObjectsUpdated -= new CachedFactory<User>.ObjectsUpdatedEventHandler(UserFactory_ObjectsUpdated);
        }

        /// <summary>
        /// Triggers once the Cancel button is clicked
        /// </summary>
        private void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Triggers once the Ok button is clicked
        /// </summary>
        private void btnOK_Click()
        {
            // A wait message is shown at once. It is cleared only when the form closes, or
            // replaced by an error from the API response.
            _GuiInterface.SetMessage(GUIMessageCode.PleaseWait, GUIKnightRiderType.knightRiderTypePositive);
            
            bool email2Folder = _GuiInterface.getOpenEmail2Folder();

            List<string> userList = new List<string>();
            List<WorkspaceAccessType> accessTypes = new List<WorkspaceAccessType>();
            List<bool> allowFolderLinks = new List<bool>();
            List<bool> allowWidgets = new List<bool>();
            List<bool> allowInvites = new List<bool>();
            List<bool> allowEmail2Folders = new List<bool>();

            Dictionary<string, Dictionary<string, bool>> users = _GuiInterface.getUsers();
            
            foreach (KeyValuePair<string, Dictionary<string, bool>> objUser in users)
            {
                // Looks up the cached user again from the email key returned by the form. The
                // comparison below uses current factory state, not the state when the form was
                // loaded.
                User objEachUser = UserFactory.GetByEmailAndWorkspace(objUser.Key, _FormInfo.Workspace);
                Dictionary<string, bool> dictProperties = objUser.Value;

                // If this user has changed, add them to our API call
                if (objEachUser.AllowEmail2Folder != dictProperties["AllowE2F"] ||
                    GetReadOnly(objEachUser) != dictProperties["ReadOnly"] ||
                    objEachUser.AllowInvite != dictProperties["AllowInvite"] ||
                    objEachUser.AllowFolderLink != dictProperties["AllowFolderLink"] ||
                    objEachUser.AllowWidget != dictProperties["AllowWidget"])
                {
                    // The six lists are filled in step, so index i in each one describes the same
                    // member. Any new per-user right must be added to every list in the same
                    // branch, or the entries go out of line.
                    userList.Add(objUser.Key);

                    // The form only knows a ReadOnly flag. Unticked maps to FullAccess and ticked
                    // maps to ReadOnly, matching GetReadOnly.
                    WorkspaceAccessType accessType = WorkspaceAccessType.ReadOnly;
                    if (!dictProperties["ReadOnly"])
                        accessType = WorkspaceAccessType.FullAccess;

                    accessTypes.Add(accessType);
                    allowFolderLinks.Add(dictProperties["AllowFolderLink"]);
                    allowWidgets.Add(dictProperties["AllowWidget"]);
                    allowInvites.Add(dictProperties["AllowInvite"]);
                    allowEmail2Folders.Add(dictProperties["AllowE2F"]);
                }
            }

            // Nothing is sent when no member changed and the open mail-to-folder setting still
            // matches the workspace. The form then just closes. The checkbox means the opposite of
            // Email2FolderOnlyAllowTeamMembers, so true here must equal false on the workspace.
            if (userList.Count == 0 && email2Folder == !_FormInfo.Workspace.Email2FolderOnlyAllowTeamMembers)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
                return;
            }

            // The call is asynchronous and the form stays open until the response handler runs.
            // Clicking OK again builds and sends a new task.
            _objChangeAccessSettingsApiTask = new ChangeAccessSettingsApiTask(_objAccount, _FormInfo.Workspace, email2Folder, userList, accessTypes, allowFolderLinks, allowWidgets, allowInvites, allowEmail2Folders);
            _objChangeAccessSettingsApiTask.OnApiMsgHandled += new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(_objChangeAccessSettingsApiTask_OnApiMsgHandled);
            _objChangeAccessSettingsApiTask.sendAsync();
        }

        /// <summary>
        /// Triggers once the API task has been handled
        /// </summary>
        /// <param name="sender">Reference to the object that performed the event invocation</param>
        /// <param name="e">Arguments containing the information related to the event</param>
        private void _objChangeAccessSettingsApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            // On success the form closes. On failure it stays open with the service status and
            // message, so the user can retry or cancel.
            if (e.Response.Success)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.knightRiderTypeNegative, e.Response.Message);
        }

        /// <summary>
        /// Gets the Gui user status
        /// </summary>
        /// <param name="pUser">The user whose status should be returned</param>
        /// <returns>The user's status</returns>
        private GUIUserStatus GetGUIUserStatus(User pUser)
        {
            // Only the exact string "Owner" marks the owner row, and the match is case-sensitive.
            // Any other status is shown as a normal member.
            if (pUser.Status == "Owner")
                return GUIUserStatus.owner;
            else
                return GUIUserStatus.normal;
        }

        /// <summary>
        /// Gets the readonly value of the user
        /// </summary>
        /// <param name="pUser">The user whose readonly values needs to be returned</param>
        /// <returns>True if the user is readonly otherwise false</returns>
        private bool GetReadOnly(User pUser)
        {
            // Any access type other than FullAccess counts as read-only.
            if (pUser.AccessType == WorkspaceAccessType.FullAccess)
                return false;
            else
                return true;
        }
        #endregion
    }
}
