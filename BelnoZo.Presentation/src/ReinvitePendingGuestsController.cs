/*
 * Drives a dialog that lists a workspace's pending users by email address and resends invitations
 * to the ones the user selects. initialise hooks the GUI events and the change events of the User,
 * Workspace and Account factories, and the closed handler removes every one of those
 * subscriptions. On load the list is filled and the logged-on account with invite permission is
 * looked up and kept in _objAccount, which the permission checks and the send both reuse. Factory
 * changes that remove this workspace or account, remove all objects, or fail the permission check
 * close the dialog, and user changes also rebuild the list. Sending is asynchronous: the reinvite
 * pipe task reports back through a handler that closes the dialog on success or shows the
 * response's error.
 */
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeTasks;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation {
    public class ReinvitePendingGuestsController : BaseController<IReinvitePendingGuests, ReinvitePendingGuestsFormInfo> {

        /// <summary>
        /// Holds the in-flight reinvite task so the completion handler can detach itself from it; a
        /// new task replaces it on each send.
        /// </summary>
        private ReInviteUsersPipeTask _objReInviteUsersPipeTask;
        /// <summary>
        /// Chosen at load; stays null when no logged-on account has invite permission for the
        /// workspace, and sending then reports an error instead of starting a task.
        /// </summary>
        private Account _objAccount;

        public ReinvitePendingGuestsController(IReinvitePendingGuests pGuiInterface) : base(pGuiInterface) {
        }

        public ReinvitePendingGuestsController(IReinvitePendingGuests pGuiInterface, ReinvitePendingGuestsFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) {
        }

        /// <summary>
        /// The factory events are static, so without the matching removals in the closed handler
        /// the factories would keep referencing this controller and keep calling it after its form
        /// is gone.
        /// </summary>
        protected override void initialise() {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.reinviteClicked += new ClickEventHandler(btnOK_Click);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
            UserFactory.AllObjectsDeleted += new CachedFactory<User>.AllObjectsDeletedEventHandler(UserFactory_AllObjectsDeleted);
            UserFactory.ObjectsDeleted += new CachedFactory<User>.ObjectsDeletedEventHandler(UserFactory_ObjectsDeleted);
            UserFactory.ObjectsUpdated += new CachedFactory<User>.ObjectsUpdatedEventHandler(UserFactory_ObjectsUpdated);
            WorkspaceFactory.AllObjectsDeleted += new CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted += new CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated += new CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
            AccountFactory.AllObjectsDeleted += new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted += new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated += new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
        }

        /// <summary>
        /// Removing with new delegate instances still works because delegate removal matches on
        /// target and method, not on the delegate object.
        /// </summary>
        private void _GuiInterface_closed(IForm sender) {
            UserFactory.AllObjectsDeleted -= new CachedFactory<User>.AllObjectsDeletedEventHandler(UserFactory_AllObjectsDeleted);
            UserFactory.ObjectsDeleted -= new CachedFactory<User>.ObjectsDeletedEventHandler(UserFactory_ObjectsDeleted);
            UserFactory.ObjectsUpdated -= new CachedFactory<User>.ObjectsUpdatedEventHandler(UserFactory_ObjectsUpdated);
            WorkspaceFactory.AllObjectsDeleted -= new CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted -= new CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated -= new CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
            AccountFactory.AllObjectsDeleted -= new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted -= new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated -= new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.reinviteClicked -= new ClickEventHandler(btnOK_Click);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// The list is filled before the account is looked up, so UpdateUserList runs while
        /// _objAccount is still null.
        /// </summary>
        private void _GuiInterface_load() {
            UpdateUserList();

            // The default message needs both the workspace label and the account name; when no
            // account is found the message is left unchanged.
            _objAccount = AccountFactory.getLoggedOnWithInvitePermissionsForWorkspace(_FormInfo.Workspace);
            if (_objAccount != null) {
                _GuiInterface.SetDefaultMessage(_FormInfo.Workspace.Label, _objAccount.Name);
            }
        }

        /// <summary>
        /// Re-checks invite permission before rebuilding the list, so users who are no longer
        /// pending drop out.
        /// </summary>
        private void UserFactory_ObjectsUpdated(List<User> arrObjects) {
            if (!AccountTask.getInstance().canInviteOnWorkspace(_objAccount, _FormInfo.Workspace)) {
                _GuiInterface.Close();
            }

            UpdateUserList();
        }

        /// <summary>
        /// Same check as for updates, then the list is rebuilt from what the factory still reports
        /// as pending.
        /// </summary>
        private void UserFactory_ObjectsDeleted(List<User> arrObjects) {
            if (!AccountTask.getInstance().canInviteOnWorkspace(_objAccount, _FormInfo.Workspace)) {
                _GuiInterface.Close();
            }

            UpdateUserList();
        }

        private void UserFactory_AllObjectsDeleted() {
            _GuiInterface.Close();
        }

        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects) {
            if (!AccountTask.getInstance().canInviteOnWorkspace(_objAccount, _FormInfo.Workspace)) {
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Closes only when the deleted accounts include the one kept for sending; Equals decides
        /// the match.
        /// </summary>
        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects) {
            for (int i = 0; i < arrObjects.Count; i++) {
                if (arrObjects[i].Equals(_objAccount)) {
                    _GuiInterface.Close();
                }
            }
        }

        private void AccountFactory_AllObjectsDeleted() {
            _GuiInterface.Close();
        }

        /// <summary>
        /// A workspace change can affect whether the kept account may still invite, so the
        /// permission is checked again.
        /// </summary>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects) {
            if (!AccountTask.getInstance().canInviteOnWorkspace(_objAccount, _FormInfo.Workspace)) {
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Closes only when the deleted workspaces include the one this dialog works on.
        /// </summary>
        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects) {
            for (int i = 0; i < arrObjects.Count; i++) {
                if (arrObjects[i].Equals(_FormInfo.Workspace)) {
                    _GuiInterface.Close();
                }
            }
        }

        private void WorkspaceFactory_AllObjectsDeleted() {
            _GuiInterface.Close();
        }

        private void btnCancel_Click() {
            _GuiInterface.Close();
        }

        /// <summary>
        /// The sending message is shown first and is replaced by an error if the selection is empty
        /// or does not resolve.
        /// </summary>
        private void btnOK_Click() {
            _GuiInterface.SetMessage(GUIMessageCode.Sending, GUIKnightRiderType.None);

            List<string> arrEmailAddresses = _GuiInterface.GetSelectedEmailAddresses();
            if (arrEmailAddresses.Count == 0) {
                _GuiInterface.SetMessage(GUIMessageCode.GuestInvitationNoGuestsSelected, GUIKnightRiderType.Error);
                return;
            }

            // Each selected address is mapped back to a user in this workspace and addresses with
            // no match are skipped, so three selected addresses of which one no longer resolves
            // send two users.
            List<User> arrUsers = new List<User>();
            foreach (string strEmailAddress in arrEmailAddresses) {
                User objUser = UserFactory.GetByEmailAndWorkspace(strEmailAddress, _FormInfo.Workspace);
                if (objUser != null) {
                    arrUsers.Add(objUser);
                }
            }

            // When no address resolves, PendingInvitationNoGuestsSelected is shown rather than the
            // empty-selection message.
            if (arrUsers.Count > 0) {
                if (_objAccount != null) {
                    // The invitation text is read from the GUI at send time, so edits made after
                    // load are included.
                    _objReInviteUsersPipeTask = new ReInviteUsersPipeTask(_objAccount, _FormInfo.Workspace.Name, _GuiInterface.GetMessage(), arrUsers);
                    // Subscribing before SendAsync ensures the response handler is attached before
                    // the task can report back.
                    _objReInviteUsersPipeTask.OnPipeMsgHandled += _objReInviteUsersPipeTask_OnPipeMsgHandled;
                    _objReInviteUsersPipeTask.SendAsync();
                } else {
                    ErrorReporter.report(LogCode.ErrorSuccessfullyLoggedOnWithInvitePermissionsForWorkspace, "Error in getLoggedOnWithInvitePermissionsForWorkspace: There is no account logged on with invite permissions for " + _FormInfo.Workspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!", true);
                    _GuiInterface.SetMessage(LogCode.ErrorSuccessfullyLoggedOnWithInvitePermissionsForWorkspace, GUIKnightRiderType.Error);
                }
            } else {
                _GuiInterface.SetMessage(GUIMessageCode.PendingInvitationNoGuestsSelected, GUIKnightRiderType.Error);
            }
        }

        /// <summary>
        /// Detaches first so the finished task does not call into this controller again; on failure
        /// the form stays open showing the response's code and description.
        /// </summary>
        private void _objReInviteUsersPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<DefaultPipeMsgResponse> e) {
            _objReInviteUsersPipeTask.OnPipeMsgHandled -= _objReInviteUsersPipeTask_OnPipeMsgHandled;
            if (e.Response.Success) {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            } else {
                _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Error, e.Response.Description);
            }
        }

        /// <summary>
        /// Rebuilds the address list from the factory each time; an empty pending list closes the
        /// dialog.
        /// </summary>
        private void UpdateUserList() {
            List<string> arrEmailAddresses = new List<string>();

            List<User> arrUsers = UserFactory.getPendingByWorkspace(_FormInfo.Workspace);
            if (arrUsers.Count == 0) {
                _GuiInterface.Close();
            }
            foreach (User objUser in arrUsers) {
                arrEmailAddresses.Add(objUser.Email);
            }
            _GuiInterface.SetEmailAddresses(arrEmailAddresses);
        }
    }
}
