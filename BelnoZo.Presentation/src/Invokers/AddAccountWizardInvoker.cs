/*
 * Wraps an add-account wizard form so that events coming from the form are re-raised through
 * MainSwitcher and calls going into the form pass through GuiSwitcher. The constructor subscribes
 * to the form's events, and the closed handler removes those same subscriptions, so nothing the
 * form raises afterwards is forwarded by this object. Each handler and member builds a fresh
 * switcher and asks whether a switch is required. If one is, it passes itself and its arguments to
 * the switcher and returns, and the repeated call does the real work. Getters use run and return
 * the value it yields, while setters and commands use runAsync and return nothing.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Implements IAddAccountWizard itself, so code that expects the wizard can be handed this
    /// invoker, and each event it exposes mirrors one the form raises.
    /// </summary>
    public class AddAccountWizardInvoker : BaseFormInvoker<IAddAccountWizard>, IAddAccountWizard
    {
        #region Constructor
        /// <summary>
        /// Subscribes before the constructor returns, so form events are forwarded from the moment
        /// the invoker exists. closed is attached last, and its handler detaches it last.
        /// </summary>
        public AddAccountWizardInvoker(IAddAccountWizard pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.continueClicked += _objGuiInterface_continueClicked;
            _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
            _objGuiInterface.emailChanged += _objGuiInterface_emailChanged;
            _objGuiInterface.retryClicked += _objGuiInterface_retryClicked;
            _objGuiInterface.resendConfirmationMailClicked += _objGuiInterface_resendConfirmationMailClicked;
            _objGuiInterface.nextClicked += _objGuiInterface_nextClicked;
            _objGuiInterface.termsOfServiceClicked += _objGuiInterface_termsOfServiceClick;
            
            _objGuiInterface.closed += _objGuiInterface_closed;
        }
        #endregion

        #region Unsubscribe From Gui Form
        /// <summary>
        /// Removes the same eight handlers the constructor added, including this one. After this,
        /// the form's delegates no longer point at this invoker and no further clicks or edits are
        /// forwarded.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.continueClicked -= _objGuiInterface_continueClicked;
            _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
            _objGuiInterface.emailChanged -= _objGuiInterface_emailChanged;
            _objGuiInterface.retryClicked -= _objGuiInterface_retryClicked;
            _objGuiInterface.resendConfirmationMailClicked -= _objGuiInterface_resendConfirmationMailClicked;
            _objGuiInterface.nextClicked -= _objGuiInterface_nextClicked;
            _objGuiInterface.termsOfServiceClicked -= _objGuiInterface_termsOfServiceClick;

            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        #endregion

        #region Events
        /// <summary>
        /// Events that listeners on the MainSwitcher side subscribe to. Each stays null until
        /// something subscribes, which the handlers below check before raising.
        /// </summary>
        public event ClickEventHandler continueClicked;
        public event ClickEventHandler cancelClicked;
        public event genericEventHandler<string> emailChanged;
        public event ClickEventHandler retryClicked;
        public event ClickEventHandler resendConfirmationMailClicked;
        public event ClickEventHandler resendInvitationClicked;
        public event ClickEventHandler nextClicked;
        public event ClickEventHandler termsOfServiceClicked;
        #endregion

        #region Gui_Events

        void _objGuiInterface_resendInvitationClicked()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_resendInvitationClicked);
                return;
            }

            if (resendInvitationClicked != null)
            {
                resendInvitationClicked();
            }
        }

        /// <summary>
        /// Every forwarding handler in this file follows the same pattern. A new switcher is built
        /// from MainSwitcher on each call. When SwitchRequired is true, the method hands itself to
        /// runAsync and returns. The re-entered call must then see no switch required and raise
        /// nextClicked; if it still reported one, it would hand itself off again and never raise
        /// the event.
        /// </summary>
        void _objGuiInterface_nextClicked()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_nextClicked);
                return;
            }

            // A null event means no listener is attached. Invoking it without this check would
            // throw a NullReferenceException.
            if (nextClicked != null)
            {
                nextClicked();
            }
        }

        /// <summary>
        /// Forwarded only once the switcher reports no switch is needed, so listeners see the
        /// request on the MainSwitcher side and not on the thread the form raised it from.
        /// </summary>
        void _objGuiInterface_resendConfirmationMailClicked()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_resendConfirmationMailClicked);
                return;
            }

            if (resendConfirmationMailClicked != null)
            {
                resendConfirmationMailClicked();
            }
        }

        /// <summary>
        /// Same hand-off as nextClicked. Repeated clicks each produce their own switcher and their
        /// own forwarded event, and nothing here collapses duplicates.
        /// </summary>
        void _objGuiInterface_retryClicked()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_retryClicked);
                return;
            }

            if (retryClicked != null)
            {
                retryClicked();
            }
        }

        /// <summary>
        /// Carries the form's text across the switch. runAsync receives both the method and pValue,
        /// so an edit to "x" re-enters with "x" and raises emailChanged("x"). The value passes
        /// through unchanged, including null or empty.
        /// </summary>
        void _objGuiInterface_emailChanged(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_emailChanged, pValue);
                return;
            }

            if (emailChanged != null)
            {
                emailChanged(pValue);
            }
        }

        /// <summary>
        /// Cancel is forwarded like any other click. Closing or tearing down the form is left to
        /// the listeners and to the closed handler above.
        /// </summary>
        void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }

        void _objGuiInterface_continueClicked()
        {

            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_continueClicked);
                return;
            }

            if (continueClicked != null)
            {
                continueClicked();
            }
        }

        /// <summary>
        /// Bound in the constructor to the form's termsOfServiceClicked event and re-raised under
        /// the same event name.
        /// </summary>
        void _objGuiInterface_termsOfServiceClick()
        {

            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_termsOfServiceClick);
                return;
            }

            if (termsOfServiceClicked != null)
            {
                termsOfServiceClicked();
            }
        }

        #endregion
        
        #region IAddAccountWizard Members

        /// <summary>
        /// Calls into the form travel the other way, through GuiSwitcher rather than MainSwitcher.
        /// Because SetAccountStatus returns void, it hands itself and pValue to runAsync and
        /// returns after that hand-off, reporting nothing back to the caller.
        /// </summary>
        public void SetAccountStatus(GUIAccountStatus pValue)
        {
            TypeSafeAsyncThreadSwitcher<GUIAccountStatus> switcher = new TypeSafeAsyncThreadSwitcher<GUIAccountStatus>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetAccountStatus, pValue);
                return;
            }

            _objGuiInterface.SetAccountStatus(pValue);
        }

        /// <summary>
        /// Getters need the form's value back, so they use TypeSafeThreadSwitcher&lt;string&gt;.run
        /// and return what the re-entered call yields. When no switch is required, the form is read
        /// directly on the current call.
        /// </summary>
        public string GetEmailAddress()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetEmailAddress);
            }

            return _objGuiInterface.GetEmailAddress();
        }

        public string GetConfirmedPassword()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetConfirmedPassword);
            }

            return _objGuiInterface.GetConfirmedPassword();
        }

        /// <summary>
        /// Uses the same read pattern as GetConfirmedPassword. The two password values are read
        /// separately, and any comparison between them is left to the caller.
        /// </summary>
        public string GetCreatePassword()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetCreatePassword);
            }

            return _objGuiInterface.GetCreatePassword();
        }

        public string GetPassword()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetPassword);
            }

            return _objGuiInterface.GetPassword();
        }

        /// <summary>
        /// Returns the form's code as text. No trimming, parsing or validation happens at this
        /// layer.
        /// </summary>
        public string GetTwoFactorCode()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetTwoFactorCode);
            }

            return _objGuiInterface.GetTwoFactorCode();
        }

        public string GetFirstName()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetFirstName);
            }

            return _objGuiInterface.GetFirstName();
        }

        public string GetLastName()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetLastName);
            }

            return _objGuiInterface.GetLastName();
        }

        /// <summary>
        /// The status is passed through unchanged. How each GUIValidationStatus value is shown is
        /// decided by the form.
        /// </summary>
        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            TypeSafeAsyncThreadSwitcher<GUIValidationStatus> switcher = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetValidationStatus, pValue);
                return;
            }

            _objGuiInterface.SetValidationStatus(pValue);
        }

        public void SetEmailAddress(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetEmailAddress, pValue);
                return;
            }

            _objGuiInterface.SetEmailAddress(pValue);
        }

        /// <summary>
        /// The flag is handed across the switch as an argument, so the value the form receives is
        /// the one given at call time.
        /// </summary>
        public void SetAllowResendConfirmationMail(bool pValue)
        {
            TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetAllowResendConfirmationMail, pValue);
                return;
            }

            _objGuiInterface.SetAllowResendConfirmationMail(pValue);
        }

        /// <summary>
        /// Takes no argument, so the non-generic async switcher is used. What gets cleared is
        /// whatever the form's own Reset does.
        /// </summary>
        public void Reset()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(Reset);
                return;
            }

            _objGuiInterface.Reset();
        }

        /// <summary>
        /// The visible flag goes straight to the form. This invoker keeps no copy of it, so the
        /// form's state cannot be read back through this class.
        /// </summary>
        public void ShowSamlUsername(bool visible)
        {
            TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(ShowSamlUsername, visible);
                return;
            }

            _objGuiInterface.ShowSamlUsername(visible);
        }

        

        /// <summary>
        /// Follows the same synchronous read as the other getters, returning the form's value or
        /// the result of run after a switch.
        /// </summary>
        public string GetUsername()
        {
            TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetUsername);
            }

            return _objGuiInterface.GetUsername();
        }

        /// <summary>
        /// Setters that take a string, such as this one, pass the value through unchanged, null
        /// included; no checks happen before it reaches the form.
        /// </summary>
        public void SetConfirmedPassword(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetConfirmedPassword, pValue);
                return;
            }

            _objGuiInterface.SetConfirmedPassword(pValue);
        }

        public void SetCreatePassword(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetCreatePassword, pValue);
                return;
            }

            _objGuiInterface.SetCreatePassword(pValue);
        }

        public void SetPassword(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetPassword, pValue);
                return;
            }

            _objGuiInterface.SetPassword(pValue);
        }

        /// <summary>
        /// This invoker stores no copy of the flag. After a switch, the form receives the value
        /// that was passed when the call was made.
        /// </summary>
        public void SetTwoFactorAuth(bool usesTwoFactorAuth)
        {
            TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetTwoFactorAuth, usesTwoFactorAuth);
                return;
            }

            _objGuiInterface.SetTwoFactorAuth(usesTwoFactorAuth);
        }

        public void SetFirstName(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetFirstName, pValue);
                return;
            }

            _objGuiInterface.SetFirstName(pValue);
        }

        public void SetLastName(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetLastName, pValue);
                return;
            }

            _objGuiInterface.SetLastName(pValue);
        }

        #endregion
    }
}
