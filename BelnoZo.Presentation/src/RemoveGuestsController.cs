/*
 * Drives a dialog that lists a workspace's guest and pending users by email address and cancels
 * the selected ones through an asynchronous pipe task. Only the GUI's own events are subscribed,
 * and the closed handler removes them, so no factory changes reach this controller while it is
 * open. The acting account is looked up at send time, using the logged-on account with the highest
 * permissions for the workspace. The completion handler closes the dialog on success or shows the
 * response's error.
 */
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeTasks;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation {
    public class RemoveGuestsController : BaseController<IRemoveGuests, RemoveGuestsFormInfo> {

        /// <summary>
        /// Holds the in-flight cancel task so the completion handler can detach itself; a new task
        /// replaces it on each send.
        /// </summary>
        private CancelUsersPipeTask _objCancelUsersPipeTask;

        public RemoveGuestsController(IRemoveGuests pGuiInterface) : base(pGuiInterface) {
        }

        public RemoveGuestsController(IRemoveGuests pGuiInterface, RemoveGuestsFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) {
        }

        protected override void initialise() {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.removeClicked += new ClickEventHandler(btnOK_Click);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_closed(IForm sender) {
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.removeClicked -= new ClickEventHandler(btnOK_Click);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Guests are added before pending users, so the list shows guest addresses first.
        /// </summary>
        private void _GuiInterface_load() {
            _GuiInterface.SetFileserverLabel(_FormInfo.Workspace.Label);

            List<User> arrPendingUsers = UserFactory.getPendingByWorkspace(_FormInfo.Workspace);
            List<User> arrGuestUsers = UserFactory.getGuestsByWorkspace(_FormInfo.Workspace);

            List<User> arrUsers = new List<User>();
            arrUsers.AddRange(arrGuestUsers);
            arrUsers.AddRange(arrPendingUsers);

            List<string> arrEmailAddresses = new List<string>();
            foreach (User objUser in arrUsers) {
                arrEmailAddresses.Add(objUser.Email);
            }
            _GuiInterface.SetEmailAddresses(arrEmailAddresses);
        }

        private void btnCancel_Click() {
            _GuiInterface.Close();
        }

        /// <summary>
        /// The sending message is shown first and is replaced by an error if nothing is selected or
        /// no acting account is found.
        /// </summary>
        private void btnOK_Click() {
            _GuiInterface.SetMessage(GUIMessageCode.RemoveGuestSending, GUIKnightRiderType.None);

            List<string> arrUserEmailAddresses = _GuiInterface.getSelectedEmailAddresses();
            if (arrUserEmailAddresses.Count == 0) {
                _GuiInterface.SetMessage(LogCode.GuestCancellationNoGuestsSelected, GUIKnightRiderType.Error);
                return;
            }

            // Each address is resolved again and kept only when Status equals "Guest" or "Pending"
            // exactly as written, so a user whose status changed since load is left out.
            List<User> arrUsers = new List<User>();
            foreach (string strUserEmailAddress in arrUserEmailAddresses) {
                User objUser = UserFactory.GetByEmailAndWorkspace(strUserEmailAddress, _FormInfo.Workspace);
                if (objUser != null && (objUser.Status.Equals("Guest") || objUser.Status.Equals("Pending"))) {
                    arrUsers.Add(objUser);
                }
            }

            // Looked up on every click rather than kept, so it reflects whichever account is
            // logged on at send time.
            Account objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(_FormInfo.Workspace);
            if (objAccount != null) {
                _objCancelUsersPipeTask = new CancelUsersPipeTask(objAccount, _FormInfo.Workspace, arrUsers);
                _objCancelUsersPipeTask.OnPipeMsgHandled += _objCancelUsersPipeTask_OnPipeMsgHandled;
                _objCancelUsersPipeTask.SendAsync();
            } else {
                ErrorReporter.report(LogCode.ErrorSuccessfullyLoggedOnWithInvitePermissionsForWorkspace, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + _FormInfo.Workspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!", true);
                _GuiInterface.SetMessage(LogCode.ErrorSuccessfullyLoggedOnWithInvitePermissionsForWorkspace, GUIKnightRiderType.Error);
            }
        }

        /// <summary>
        /// Detaches first so the finished task does not call back again; on failure the form stays
        /// open with the response's code and description.
        /// </summary>
        private void _objCancelUsersPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<DefaultPipeMsgResponse> e) {
            _objCancelUsersPipeTask.OnPipeMsgHandled -= _objCancelUsersPipeTask_OnPipeMsgHandled;
            if (e.Response.Success) {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            } else {
                _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Error, e.Response.Description);
            }
        }
    }
}
