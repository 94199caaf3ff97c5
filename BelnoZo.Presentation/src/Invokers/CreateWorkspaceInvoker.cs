/*
 * Mirrors a create-workspace form by wrapping an ICreateWorkspace form and exposing that same
 * interface itself. Events raised by the form are re-raised through the base's MainSwitcher, while
 * calls made toward the form go through GuiSwitcher. Every member follows one shape: build a
 * switcher, and if it reports SwitchRequired, hand the same method and its arguments to it and
 * return. The real work happens on the call where no switch is required. The form subscriptions
 * made in the constructor last until the form raises closed.
 */
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class CreateWorkspaceInvoker : BaseFormInvoker<ICreateWorkspace>, ICreateWorkspace
    {
        /// <summary>
        /// The base constructor runs before this body, so _objGuiInterface is read only after base
        /// has received pGuiInterface.
        /// </summary>
        public CreateWorkspaceInvoker(ICreateWorkspace pGuiInterface)
            : base(pGuiInterface)
        {
            // Each form event is routed to a private handler that re-raises it on this invoker.
            _objGuiInterface.okClicked += _objGuiInterface_okClicked;
            _objGuiInterface.labelChanged += _objGuiInterface_labelChanged;
            _objGuiInterface.closed += _objGuiInterface_closed;
            _objGuiInterface.accountSelectionChanged += _objGuiInterface_accountSelectionChanged;
        }

        /// <summary>
        /// Removing all four handlers, this one included, drops the form's delegates to this
        /// invoker, so nothing more from that form is forwarded. Repeat closings find nothing left
        /// to remove.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.accountSelectionChanged -= _objGuiInterface_accountSelectionChanged;
            _objGuiInterface.okClicked -= _objGuiInterface_okClicked;
            _objGuiInterface.labelChanged -= _objGuiInterface_labelChanged;
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }
        #region ICreateWorkspace Members
        /// <summary>
        /// These public events are re-raised from the form's events of the same names, delivered
        /// through MainSwitcher rather than on the form's calling thread.
        /// </summary>
        public event CreateWorkspaceOkClicked okClicked;

        public event LabelChangedEventHandler labelChanged;

        public event genericEventHandler accountSelectionChanged;
        void _objGuiInterface_accountSelectionChanged()
        {
            // The switcher has no type arguments because the event carries no data.
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                // The handler re-enters itself through the switcher and returns, so subscribers
                // are never notified twice for one form event.
                switcher.runAsync(_objGuiInterface_accountSelectionChanged);
                return;
            }

            // With no subscribers the event field is null, and the notification is simply dropped.
            if (accountSelectionChanged != null)
                accountSelectionChanged();
        }

        void _objGuiInterface_okClicked(string pAccount, string pLabel, string pDriveLetter)
        {
            // The three type arguments match the account, label and drive-letter strings, which
            // are passed back unchanged on the re-entered call.
            TypeSafeAsyncThreadSwitcher<string, string, string> switcher =
                new TypeSafeAsyncThreadSwitcher<string, string, string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_okClicked, pAccount, pLabel, pDriveLetter);
                return;
            }

            if (okClicked != null)
                okClicked(pAccount, pLabel, pDriveLetter);
        }

        /// <summary>
        /// This follows the same path as the OK handler, with the single changed label value as its
        /// only argument.
        /// </summary>
        void _objGuiInterface_labelChanged(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher =
                new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_labelChanged, pValue);
                return;
            }

            if (labelChanged != null)
                labelChanged(pValue);
        }

        /// <summary>
        /// Calls toward the form use GuiSwitcher instead of MainSwitcher, and void setters use
        /// runAsync, which yields no value to return.
        /// </summary>
        public void SetFileserverLabel(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> switcher =
                new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetFileserverLabel, pValue);
                return;
            }

            _objGuiInterface.SetFileserverLabel(pValue);
        }

        /// <summary>
        /// The list reference is forwarded as it is; this method neither checks nor copies it, so a
        /// null reaches the form unchanged.
        /// </summary>
        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            TypeSafeAsyncThreadSwitcher<List<string>> switcher =
                new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetUnusedDriveLetters, pDriveLetters);
                return;
            }

            _objGuiInterface.SetUnusedDriveLetters(pDriveLetters);
        }

        /// <summary>
        /// The account list passes to the form in the same way as the drive-letter list.
        /// </summary>
        public void SetAccounts(List<string> pAccounts)
        {
            TypeSafeAsyncThreadSwitcher<List<string>> switcher =
                new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetAccounts, pAccounts);
                return;
            }

            _objGuiInterface.SetAccounts(pAccounts);
        }

        /// <summary>
        /// The GUIValidationStatus value is forwarded to the form unchanged.
        /// </summary>
        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            TypeSafeAsyncThreadSwitcher<GUIValidationStatus> switcher =
                new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetValidationStatus, pValue);
                return;
            }

            _objGuiInterface.SetValidationStatus(pValue);
        }

        /// <summary>
        /// Getters use the non-async TypeSafeThreadSwitcher, whose run returns the re-entered
        /// call's value, so the caller receives what the form reports.
        /// </summary>
        public string GetFileserverLabel()
        {
            TypeSafeThreadSwitcher<string> switcher =
                new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                // On this branch the result comes back from the switched call, not from reading
                // the form directly.
                return switcher.run(GetFileserverLabel);
            }

            return _objGuiInterface.GetFileserverLabel();
        }

        public string GetSelectedDriveLetter()
        {
            TypeSafeThreadSwitcher<string> switcher =
                new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetSelectedDriveLetter);
            }

            return _objGuiInterface.GetSelectedDriveLetter();
        }

        public string GetSelectedAccount()
        {
            TypeSafeThreadSwitcher<string> switcher =
                new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetSelectedAccount);
            }

            return _objGuiInterface.GetSelectedAccount();
        }

        /// <summary>
        /// The bool result reaches the caller on the same path as the string getters.
        /// </summary>
        public bool GetUseNonCachedDriveType()
        {
            TypeSafeThreadSwitcher<bool> switcher =
                new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                return switcher.run(GetUseNonCachedDriveType);
            }

            return _objGuiInterface.GetUseNonCachedDriveType();
        }

        /// <summary>
        /// The two-argument switcher pairs the fixed flag with the drive letter, and both are
        /// handed back in the same order.
        /// </summary>
        public void SetFixedDrive(bool pIsFixed, string pDriveLetter)
        {
            TypeSafeAsyncThreadSwitcher<bool, string> switcher =
                new TypeSafeAsyncThreadSwitcher<bool, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetFixedDrive, pIsFixed, pDriveLetter);
                return;
            }

            _objGuiInterface.SetFixedDrive(pIsFixed, pDriveLetter);
        }

        /// <summary>
        /// The two flags keep their order, fixed first and then non-cached, through the switch.
        /// </summary>
        public void SetDriveType(bool pIsFixed, bool pUseNonCache)
        {
            TypeSafeAsyncThreadSwitcher<bool, bool> switcher =
                new TypeSafeAsyncThreadSwitcher<bool, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetDriveType, pIsFixed, pUseNonCache);
                return;
            }

            _objGuiInterface.SetDriveType(pIsFixed, pUseNonCache);
        }

        /// <summary>
        /// A single enabling flag is forwarded to the form on the GUI path.
        /// </summary>
        public void SetDriveTypeOptionEnabled(bool pEnabled)
        {
            TypeSafeAsyncThreadSwitcher<bool> switcher =
                new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetDriveTypeOptionEnabled, pEnabled);
                return;
            }

            _objGuiInterface.SetDriveTypeOptionEnabled(pEnabled);
        }
        #endregion
    }
}
