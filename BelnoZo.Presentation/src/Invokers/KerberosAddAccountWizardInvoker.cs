/*
 * Wraps a Kerberos add-account wizard form so the rest of the program can drive it from any
 * thread. Clicks and email edits raised by the form are caught by private handlers, moved onto the
 * MainSwitcher thread and re-raised through this class's own events. Calls coming the other way go
 * onto the GuiSwitcher thread before they reach the form: setters and Reset are queued without
 * waiting, while the three getters block until the form's value comes back. Every method shares
 * the same wrapped form object, and the closed handler detaches from it when the form goes away.
 */
namespace BelnoZo.Presentation.Invokers
{
    using System;
    using BelnoZo.Branding;
    using BelnoZo.Presentation.Interfaces;
    using Utilities;
    using Utilities.Threading;

    /// <summary>
    /// Implements the same interface as the form it wraps, so callers can hold this invoker
    /// wherever they would hold the form.
    /// </summary>
    public class KerberosAddAccountWizardInvoker : BaseFormInvoker<IKerberosAddAccountWizard>, IKerberosAddAccountWizard
    {
        /// <summary>
        /// The form's events are wired to private relay handlers rather than passed straight
        /// through, so that each one can hop threads before subscribers of this class see it.
        /// </summary>
        public KerberosAddAccountWizardInvoker(IKerberosAddAccountWizard pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.continueClicked += _objGuiInterface_continueClicked;
            _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
            _objGuiInterface.emailChanged += _objGuiInterface_emailChanged;
            _objGuiInterface.retryClicked += _objGuiInterface_retryClicked;
            _objGuiInterface.retryAccountSearchClicked += _objGuiInterface_retryAccountSearchClicked;
            _objGuiInterface.resendConfirmationMailClicked += _objGuiInterface_resendConfirmationMailClicked;
            _objGuiInterface.resendInvitationClicked += _objGuiInterface_resendInvitationClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Runs when the form reports that it has closed, and detaches handlers from that form so
        /// it no longer calls back into this invoker.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.continueClicked -= _objGuiInterface_continueClicked;
            _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
            _objGuiInterface.emailChanged -= _objGuiInterface_emailChanged;
            _objGuiInterface.retryClicked -= _objGuiInterface_retryClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
            _objGuiInterface.resendConfirmationMailClicked -= _objGuiInterface_resendConfirmationMailClicked;
            _objGuiInterface.resendInvitationClicked -= _objGuiInterface_resendInvitationClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        /// <summary>
        /// These events are raised only from the relay handlers below, after the switch to the
        /// MainSwitcher thread, so their subscribers run on that thread rather than on the form's
        /// thread.
        /// </summary>
        public event ClickEventHandler continueClicked;

        public event ClickEventHandler cancelClicked;

        public event genericEventHandler<string> emailChanged;

        public event ClickEventHandler retryClicked;

        public event ClickEventHandler retryAccountSearchClicked;

        public event ClickEventHandler resendConfirmationMailClicked;

        public event ClickEventHandler resendInvitationClicked;

        private void _objGuiInterface_resendInvitationClicked()
        {
            // A new switcher is built on each call; it only answers whether the current thread is
            // the MainSwitcher thread and, if not, schedules the call there.
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            // When called on the form's thread, this method queues itself on the main thread and
            // returns at once; the queued call enters again, finds no switch required and raises
            // the event.
            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_resendInvitationClicked);
                return;
            }

            // With no subscribers the click is dropped silently.
            if (resendInvitationClicked != null)
            {
                resendInvitationClicked();
            }
        }

        private void _objGuiInterface_resendConfirmationMailClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_resendConfirmationMailClicked);
                return;
            }

            if (resendConfirmationMailClicked != null)
            {
                resendConfirmationMailClicked();
            }
        }

        private void _objGuiInterface_retryClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_retryClicked);
                return;
            }

            if (retryClicked != null)
            {
                retryClicked();
            }
        }

        private void _objGuiInterface_retryAccountSearchClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                // Same re-entry pattern as the other relays: the first pass only schedules, and
                // the scheduled pass does the raising.
                _objThreadSwitcher.runAsync(_objGuiInterface_retryAccountSearchClicked);
                return;
            }

            if (retryAccountSearchClicked != null)
            {
                retryAccountSearchClicked();
            }
        }

        private void _objGuiInterface_emailChanged(string pValue)
        {
            // The generic switcher carries the edited text along, so the value that reaches
            // emailChanged subscribers is the one the form reported at the time of the edit.
            TypeSafeAsyncThreadSwitcher<string> _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                // pValue is handed to runAsync together with the method, so the re-entered call
                // receives the same string.
                _objThreadSwitcher.runAsync(_objGuiInterface_emailChanged, pValue);
                return;
            }

            if (emailChanged != null)
            {
                emailChanged(pValue);
            }
        }

        private void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }

        private void _objGuiInterface_continueClicked()
        {
            // Continue follows the same two-pass route as the other clicks; the form does not wait
            // for subscribers to finish.
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_continueClicked);
                return;
            }

            if (continueClicked != null)
            {
                continueClicked();
            }
        }

        #region IKerberosAddAccountWizard Members

        public void SetAccountStatus(GUIAccountStatus pValue)
        {
            // Setters switch toward the GuiSwitcher thread, the opposite direction to the event
            // relays, because the form must be updated on its own thread.
            TypeSafeAsyncThreadSwitcher<GUIAccountStatus> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<GUIAccountStatus>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                // runAsync does not wait, so SetAccountStatus returns before the form has shown
                // the new status.
                _objGuiSwitcher.runAsync(SetAccountStatus, pValue);
                return;
            }

            _objGuiInterface.SetAccountStatus(pValue);
        }

        public string GetEmailAddress()
        {
            // Getters use the blocking TypeSafeThreadSwitcher because the caller needs the return
            // value; run returns whatever GetEmailAddress yields on the GUI thread.
            TypeSafeThreadSwitcher<string> _objGuiSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                // The re-entered GetEmailAddress finds no switch required and reads from the form
                // directly, and that string is passed back through run.
                return _objGuiSwitcher.run(GetEmailAddress);
            }

            return _objGuiInterface.GetEmailAddress();
        }

        public string GetFirstName()
        {
            TypeSafeThreadSwitcher<string> _objGuiSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                return _objGuiSwitcher.run(GetFirstName);
            }

            return _objGuiInterface.GetFirstName();
        }

        public string GetLastName()
        {
            TypeSafeThreadSwitcher<string> _objGuiSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                return _objGuiSwitcher.run(GetLastName);
            }

            return _objGuiInterface.GetLastName();
        }

        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            // Like the other setters, this queues the update and returns, so two setters called in
            // a row reach the form only once the GUI thread gets to them.
            TypeSafeAsyncThreadSwitcher<GUIValidationStatus> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetValidationStatus, pValue);
                return;
            }

            _objGuiInterface.SetValidationStatus(pValue);
        }

        public void SetConnected(Boolean pValue)
        {
            TypeSafeAsyncThreadSwitcher<Boolean> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetConnected, pValue);
                return;
            }

            _objGuiInterface.SetConnected(pValue);
        }

        public void SetUsername(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetUsername, pValue);
                return;
            }

            _objGuiInterface.SetUsername(pValue);
        }

        public void SetEmailAddress(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetEmailAddress, pValue);
                return;
            }

            _objGuiInterface.SetEmailAddress(pValue);
        }

        public void SetAllowResendInvitationMail(Boolean pValue)
        {
            TypeSafeAsyncThreadSwitcher<Boolean> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetAllowResendInvitationMail, pValue);
                return;
            }

            _objGuiInterface.SetAllowResendInvitationMail(pValue);
        }

        public void SetAllowResendConfirmationMail(Boolean pValue)
        {
            TypeSafeAsyncThreadSwitcher<Boolean> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetAllowResendConfirmationMail, pValue);
                return;
            }

            _objGuiInterface.SetAllowResendConfirmationMail(pValue);
        }

        public void Reset()
        {
            // Reset takes no argument, so the non-generic switcher is used.
            TypeSafeAsyncThreadSwitcher _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(Reset);
                return;
            }

            _objGuiInterface.Reset();
        }

        public void SetFirstName(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetFirstName, pValue);
                return;
            }

            _objGuiInterface.SetFirstName(pValue);
        }

        public void SetLastName(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetLastName, pValue);
                return;
            }

            _objGuiInterface.SetLastName(pValue);
        }

        #endregion
    }
}
