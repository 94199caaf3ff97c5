/*
 * Wraps an IAddDomainAccountWizard form and implements the same interface, so callers use this
 * invoker instead of the form. Clicks from the form reach private handlers, which move onto the
 * MainSwitcher thread and then raise this class's matching event. Calls from callers into the form
 * are moved onto the GuiSwitcher thread before they are forwarded. The getters use a synchronous
 * switcher and return its string result, while the setters and Reset hand off with runAsync and
 * return no value. The constructor attaches the handlers and the closed handler detaches them.
 */
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class AddDomainAccountWizardInvoker : BaseFormInvoker<IAddDomainAccountWizard>, IAddDomainAccountWizard
    {

        #region constructor and dest'r

        /// <summary>
        /// Handlers are attached after the base constructor runs, because they use
        /// _objGuiInterface. The form's searchAccountClicked is routed to the handler that raises
        /// this invoker's searchAccountClicked.
        /// </summary>
        public AddDomainAccountWizardInvoker(IAddDomainAccountWizard pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.continueClicked += _objGuiInterface_continueClicked;
            _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
            _objGuiInterface.retryClicked += _objGuiInterface_retryClicked;
            _objGuiInterface.searchAccountClicked += _objGuiInterface_retryAccountSearchClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Runs when the form closes and detaches the continue, cancel, retry and closed handlers,
        /// so later events from the form no longer reach this invoker.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.continueClicked -= _objGuiInterface_continueClicked;
            _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
            _objGuiInterface.retryClicked -= _objGuiInterface_retryClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;

            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        #endregion

        #region events
        /// <summary>
        /// Subscribers to these events receive them after the handlers below have switched to the
        /// MainSwitcher thread.
        /// </summary>
        public event ClickEventHandler continueClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler retryClicked;
        public event ClickEventHandler searchAccountClicked;
        public event ClickEventHandler resendConfirmationMailClicked;
        #endregion

        #region event handling

        /// <summary>
        /// Follows the same pattern as the other click handlers. If a switch is needed, the handler
        /// passes itself to the switcher and returns, and the re-run on the target thread is
        /// expected to skip the switch and raise the event. The null check skips raising when there
        /// are no subscribers.
        /// </summary>
        void _objGuiInterface_resendConfirmationMailClicked()
        {
            TypeSafeAsyncThreadSwitcher sw = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(_objGuiInterface_resendConfirmationMailClicked);
                return;
            }
            if (resendConfirmationMailClicked != null) resendConfirmationMailClicked();
        }

        /// <summary>
        /// Re-raises the form's retry click as retryClicked on the MainSwitcher thread.
        /// </summary>
        void _objGuiInterface_retryClicked()
        {
            TypeSafeAsyncThreadSwitcher sw = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(_objGuiInterface_retryClicked);
                return;
            }
            if (retryClicked != null) retryClicked();
        }

        /// <summary>
        /// Re-raises the form's search click as searchAccountClicked, which keeps the search event
        /// name on the public side.
        /// </summary>
        void _objGuiInterface_retryAccountSearchClicked()
        {
            TypeSafeAsyncThreadSwitcher sw = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(_objGuiInterface_retryAccountSearchClicked);
                return;
            }
            if (searchAccountClicked != null) searchAccountClicked();
        }

        /// <summary>
        /// Re-raises the form's cancel click as cancelClicked on the MainSwitcher thread.
        /// </summary>
        void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher sw = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(_objGuiInterface_cancelClicked);
                return;
            }
            if (cancelClicked != null) cancelClicked();
        }

        /// <summary>
        /// Re-raises the form's continue click as continueClicked on the MainSwitcher thread.
        /// </summary>
        void _objGuiInterface_continueClicked()
        {
            TypeSafeAsyncThreadSwitcher sw = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(_objGuiInterface_continueClicked);
                return;
            }
            if (continueClicked != null) continueClicked();
        }
        #endregion

        #region IAddDomainAccountWizard Members

        /// <summary>
        /// Uses the generic switcher, so pValue is carried along when the method re-runs itself on
        /// the GuiSwitcher thread. The call to the form happens only on that pass.
        /// </summary>
        public void SetAccountStatus(GUIAccountStatus pValue)
        {
            TypeSafeAsyncThreadSwitcher<GUIAccountStatus> sw = new TypeSafeAsyncThreadSwitcher<GUIAccountStatus>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetAccountStatus, pValue);
                return;
            }
            _objGuiInterface.SetAccountStatus(pValue);

        }

        /// <summary>
        /// Uses the synchronous TypeSafeThreadSwitcher, because the caller needs the value. The
        /// result of the re-run on the GUI thread is returned directly.
        /// </summary>
        public string GetEmailAddress()
        {
            TypeSafeThreadSwitcher<string> sw = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                return sw.run(GetEmailAddress);
            }
            return _objGuiInterface.GetEmailAddress();
        }

        /// <summary>
        /// Reads the user name from the form through the same synchronous switch as
        /// GetEmailAddress.
        /// </summary>
        public string GetUsername()
        {
            TypeSafeThreadSwitcher<string> sw = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                return sw.run(GetUsername);
            }
            return _objGuiInterface.GetUsername();
        }

        /// <summary>
        /// Reads the password from the form through the same synchronous switch as GetEmailAddress.
        /// </summary>
        public string GetPassword()
        {
            TypeSafeThreadSwitcher<string> sw = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                return sw.run(GetPassword);
            }
            return _objGuiInterface.GetPassword();
        }


        /// <summary>
        /// Forwards the validation status asynchronously on the GuiSwitcher thread, using the same
        /// self-re-run pattern as SetAccountStatus.
        /// </summary>
        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            TypeSafeAsyncThreadSwitcher<GUIValidationStatus> sw = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetValidationStatus, pValue);
                return;
            }
            _objGuiInterface.SetValidationStatus(pValue);
        }

        /// <summary>
        /// Forwards the connected flag to the form on the GuiSwitcher thread.
        /// </summary>
        public void SetConnected(bool pValue)
        {
            TypeSafeAsyncThreadSwitcher<bool> sw = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetConnected, pValue);
                return;
            }
            _objGuiInterface.SetConnected(pValue);
        }

        /// <summary>
        /// Forwards the flag for using computer credentials to the form on the GuiSwitcher thread.
        /// </summary>
        public void SetUseComputerCredentials(bool pValue)
        {
            TypeSafeAsyncThreadSwitcher<bool> sw = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetUseComputerCredentials, pValue);
                return;
            }
            _objGuiInterface.SetUseComputerCredentials(pValue);
        }

        /// <summary>
        /// Asynchronous counterpart of GetUsername. The value reaches the form only on the
        /// GuiSwitcher pass.
        /// </summary>
        public void SetUsername(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> sw = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetUsername, pValue);
                return;
            }
            _objGuiInterface.SetUsername(pValue);
        }

        /// <summary>
        /// Asynchronous counterpart of GetPassword, forwarded the same way as SetUsername.
        /// </summary>
        public void SetPassword(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> sw = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetPassword, pValue);
                return;
            }
            _objGuiInterface.SetPassword(pValue);
        }

        /// <summary>
        /// Asynchronous counterpart of GetEmailAddress, forwarded the same way as SetUsername.
        /// </summary>
        public void SetEmailAddress(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> sw = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetEmailAddress, pValue);
                return;
            }
            _objGuiInterface.SetEmailAddress(pValue);
        }

        /// <summary>
        /// Forwards whether resending the confirmation mail is allowed, on the GuiSwitcher thread.
        /// </summary>
        public void SetAllowResendConfirmationMail(bool pValue)
        {
            TypeSafeAsyncThreadSwitcher<bool> sw = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(SetAllowResendConfirmationMail, pValue);
                return;
            }
            _objGuiInterface.SetAllowResendConfirmationMail(pValue);
        }

        /// <summary>
        /// Takes no argument, so it uses the non-generic asynchronous switcher before calling the
        /// form's Reset.
        /// </summary>
        public void Reset()
        {
            TypeSafeAsyncThreadSwitcher sw = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (sw.SwitchRequired)
            {
                sw.runAsync(Reset);
                return;
            }
            _objGuiInterface.Reset();
        }

        #endregion
    }
}
