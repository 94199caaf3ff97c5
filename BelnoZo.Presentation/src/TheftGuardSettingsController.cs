/*
 * Lets the user change this computer's description, using the first logged-on account for the
 * request. initialise subscribes to the view's events, and _GuiInterface_closed removes every one
 * of them. When the form loads, the current description and location ID are filled in, or the form
 * closes if no account is logged on. On OK, an unchanged value closes the form at once. A changed
 * value is sent as an asynchronous API request, and the stored setting is updated only when the
 * response reports success. HandleUserClose runs after each successful OK and on user-initiated
 * closes, and may open the getting-started guide or the dashboard, depending on the form info.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using ErrorHandling;
using DaldeNor;
using Logging;

namespace BelnoZo.Presentation {
    /// <summary>
    /// Controller. Handles interaction between the view (the theft guard settings form) and the business layer,
    /// through the GUI interface and the BaseController, respectively. Per MVC design..
    ///
    /// Defines a form (<see cref="TheftGuardSettingsController "/> controller) for changing the computer description.
    /// </summary>
    public class TheftGuardSettingsController : BaseController<ITheftGuardSettings, TheftGuardSettingsFormInfo> {

        /// <summary>
        /// Pending description-change request, kept in a field so its completion handler can detach
        /// itself.
        /// </summary>
        IApiTask<ChangeComputerDescriptionApiResponse> _objApiTask = null;
        /// <summary>
        /// Value sent with the pending request; it is copied into Settings only after the server
        /// reports success.
        /// </summary>
        string _strDescription = null;

        /// <summary>
        /// Account the request is made for; it is assigned in _GuiInterface_load.
        /// </summary>
        protected BelnoZo.Business.Account _objAccount;


        public TheftGuardSettingsController(ITheftGuardSettings pGuiInterface) : base(pGuiInterface) {
        }
        public TheftGuardSettingsController(ITheftGuardSettings pGuiInterface, TheftGuardSettingsFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) {
        }
        /// <summary>
        /// Every subscription made here is removed one for one in _GuiInterface_closed.
        /// </summary>
        override protected void initialise() {
            _GuiInterface.closedWithReason += _GuiInterface_closedWithReason;
            _GuiInterface.escapePressed += _GuiInterface_escapePressed;
            _GuiInterface.load += _GuiInterface_load;
            _GuiInterface.okClicked += _GuiInterface_okClicked;
            _GuiInterface.cancelClicked += _GuiInterface_cancelClicked;
            _GuiInterface.closed += _GuiInterface_closed;
        }
        private void _GuiInterface_escapePressed() {
            HandleUserClose();
        }
        /// <summary>
        /// Event handler for close with reason
        /// </summary>
        /// <param name="pValue"></param>
        private void _GuiInterface_closedWithReason(CloseReason pValue) {
            // Other close reasons are ignored, so follow-up navigation only happens when the user
            // closes the form.
            if (pValue == CloseReason.UserClosing) {
                HandleUserClose();
            }
        }
        /// <summary>
        /// Removes event handlers.
        /// </summary>
        /// <param name="sender"></param>
        private void _GuiInterface_closed(IForm sender) {
            // Once every handler is detached, including this one, events raised after the form
            // closes no longer reach this controller.
            _GuiInterface.closedWithReason -= _GuiInterface_closedWithReason;
            _GuiInterface.escapePressed -= _GuiInterface_escapePressed;
            _GuiInterface.load -= _GuiInterface_load;
            _GuiInterface.okClicked -= _GuiInterface_okClicked;
            _GuiInterface.cancelClicked -= _GuiInterface_cancelClicked;
            _GuiInterface.closed -= _GuiInterface_closed;
        }

        private void _GuiInterface_cancelClicked() {
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }
        private void _GuiInterface_okClicked(String pValue) {

            // The progress message appears before the comparison; the unchanged branch clears it
            // again.
            _GuiInterface.SetMessage(GUIMessageCode.TheftGuardSettingsValidation, GUIKnightRiderType.Show);

            // If the stored description is entered again, no request is sent and the form just
            // closes.
            if (pValue != Settings.ComputerDescription) {

                // An empty or null entry that differs from the stored value shows a stop message
                // and leaves the form open.
                if (string.IsNullOrEmpty(pValue)) {
                    _GuiInterface.SetMessage(LogCode.ComputerDescriptionEmptyValue, GUIKnightRiderType.Stop);
                    return;
                }

                _strDescription = pValue;
                // sendAsync returns at once, and the form stays open until the response handler
                // runs.
                _objApiTask = ApiTaskFactory.getInstance().CreateChangeComputerDescriptionApiTask(_objAccount, pValue);
                _objApiTask.OnApiMsgHandled += _objApiTask_OnApiMsgHandled;
                _objApiTask.sendAsync();
            }
            else {
                _GuiInterface.ClearMessage();
                HandleUserClose();
                _GuiInterface.Close();
            }
        }
        private void _objApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<ChangeComputerDescriptionApiResponse> e) {
            // The handler detaches itself on its first call, whatever the outcome.
            _objApiTask.OnApiMsgHandled -= _objApiTask_OnApiMsgHandled;

            // On failure the error is reported and shown, the setting stays unchanged, and the
            // form stays open so the user can retry or cancel.
            if (!e.Response.Success) {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.UpdateLocationNameFailed, string.Format("Error while updating location name.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message), null);
                _GuiInterface.SetMessage(LogCode.UpdateLocationNameFailed, GUIKnightRiderType.Stop);
                return;
            }

            Settings.ComputerDescription = _strDescription;

            _GuiInterface.ClearMessage();
            HandleUserClose();
            _GuiInterface.Close();
        }
        private void _GuiInterface_load() {
            // Only the first logged-on account is used; if there are none, the form closes before
            // any fields are filled.
            List<BelnoZo.Business.Account> loggedOnAccounts = AccountFactory.getLoggedOnAccounts();

            if (loggedOnAccounts.Count > 0) {
                _objAccount = loggedOnAccounts[0];
            }
            else {
                _GuiInterface.Close();
                return;
            }
            _GuiInterface.SetDescription(Settings.ComputerDescription);
            _GuiInterface.SetTheftGuardID(Settings.LocationID.ToString());
        }

        /// <summary>
        /// Handles the necessary actions if the user closes the form.
        /// </summary>
        private void HandleUserClose() {
            // The two flags are checked independently, so both actions can run after a single
            // close.
            if (MyFormInfo.ShowGettingStarted) {
                BrowseTo(BelnoZo.Business.Settings.GettingStartedGuideUrl);
            }

            if (MyFormInfo.AddAccountWizard) {
                this.Show(new DashboardFormInfo());
            }
        }
    }

}
