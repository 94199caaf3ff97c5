/*
 * Wraps an IPrideRia dialog and implements the same interface, so callers use this class in place
 * of the dialog. The constructor hooks the dialog's OK, cancel and closed events; the two click
 * handlers re-raise this class's events, and the closed handler unhooks all three. Every Set and
 * Get method, and RemoveAutoCompleteEntry, checks whether a switch is required and, if so, passes
 * itself to the switcher so the retried call reaches the dialog. Calls that change the dialog go
 * through runAsync and return nothing, while getters go through run and return its result.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Wraps an IPrideRia share-link dialog. OK and cancel clicks are re-raised on the main thread,
    /// and every Set and Get call is run on the GUI thread.
    /// </summary>
    public class PrideRiaInvoker : BaseFormInvoker<IPrideRia>, IPrideRia
    {

        #region Events
        /// <summary>
        /// Subscribers attach here; the dialog's own okClicked reaches them only through
        /// _objGuiInterface_okClicked below.
        /// </summary>
        public event ClickEventHandler okClicked;

        public event ClickEventHandler cancelClicked;
        #endregion

        /// <summary>
        /// Relies on the base constructor having already stored the dialog in _objGuiInterface
        /// before these three subscriptions are made.
        /// </summary>
        public PrideRiaInvoker(IPrideRia pGuiInterface)
            :base (pGuiInterface)
        {
            _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
            _objGuiInterface.okClicked += _objGuiInterface_okClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Detaches the three constructor subscriptions, with itself last. Clicks after the dialog
        /// closes are then not forwarded, and the dialog's event fields stop holding delegates to
        /// this invoker.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
            _objGuiInterface.okClicked -= _objGuiInterface_okClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        #region IPrideRia Members
        /// <summary>
        /// When MainSwitcher reports that a switch is required, this handler passes itself to
        /// runAsync and returns; okClicked is raised only from the repeated call that finds no
        /// switch required.
        /// </summary>
        void _objGuiInterface_okClicked()
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(_objGuiInterface_okClicked);
            }
            else
            {
                // If nobody has subscribed, the null-conditional call does nothing, so the click
                // is dropped without an exception.
                okClicked?.Invoke();
            }
        }

        /// <summary>
        /// Uses the same self-retry through MainSwitcher for the cancel click; with no subscriber
        /// it likewise does nothing.
        /// </summary>
        void _objGuiInterface_cancelClicked()
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(_objGuiInterface_cancelClicked);
            }
            else
            {
                cancelClicked?.Invoke();
            }
        }

        /// <summary>
        /// String setters forward null, empty or any other value unchanged; no validation or
        /// trimming is done at this layer.
        /// </summary>
        public void SetFileName(string pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                // The method group is passed with pValue, so the switched call re-enters
                // SetFileName and only that call writes to the dialog.
                evtSwitcher.runAsync(SetFileName, pValue);
            }
            else
            {
                _objGuiInterface.SetFileName(pValue);
            }
        }

        public void SetTo(string pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetTo, pValue);
            }
            else
            {
                _objGuiInterface.SetTo(pValue);
            }
        }

        public void SetMessage(string pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetMessage, pValue);
            }
            else
            {
                _objGuiInterface.SetMessage(pValue);
            }
        }

        public void SetNotifyMe(bool pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetNotifyMe, pValue);
            }
            else
            {
                _objGuiInterface.SetNotifyMe(pValue);
            }
        }

        public void SetExpireChecked(bool pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetExpireChecked, pValue);
            }
            else
            {
                _objGuiInterface.SetExpireChecked(pValue);
            }
        }

        public void SetForcePrideRiaExpiry(bool pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetForcePrideRiaExpiry, pValue);
            }
            else
            {
                _objGuiInterface.SetForcePrideRiaExpiry(pValue);
            }
        }

        /// <summary>
        /// No range check is made here, so 0 or a negative day count reaches the dialog as given.
        /// SetMaxDaysAvailable below also passes its limit on without comparing it to this value.
        /// </summary>
        public void SetNumberOfDaysAvailable(int pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetNumberOfDaysAvailable, pValue);
            }
            else
            {
                _objGuiInterface.SetNumberOfDaysAvailable(pValue);
            }
        }

        /// <summary>
        /// Like the day count, the download count is forwarded unchecked, and it is separate from
        /// the SetMaxDownloadsChecked flag.
        /// </summary>
        public void SetNumberOfDownloads(int pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetNumberOfDownloads, pValue);
            }
            else
            {
                _objGuiInterface.SetNumberOfDownloads(pValue);
            }
        }

        public void SetMaxDaysAvailable(int pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetMaxDaysAvailable, pValue);
            }
            else
            {
                _objGuiInterface.SetMaxDaysAvailable(pValue);
            }
        }

        public void SetMaxDownloadsChecked(bool pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetMaxDownloadsChecked, pValue);
            }
            else
            {
                _objGuiInterface.SetMaxDownloadsChecked(pValue);
            }
        }

        /// <summary>
        /// The password travels through runAsync like any other string; this class neither keeps
        /// nor alters it.
        /// </summary>
        public void SetPassword(string pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetPassword, pValue);
            }
            else
            {
                _objGuiInterface.SetPassword(pValue);
            }
        }

        public void SetPasswordProtectChecked(bool pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetPasswordProtectChecked, pValue);
            }
            else
            {
                _objGuiInterface.SetPasswordProtectChecked(pValue);
            }
        }

        /// <summary>
        /// Each getter passes its own method group to run; the re-entered call reads the dialog,
        /// and run's result is returned to the first caller.
        /// </summary>
        public string GetTo()
        {
            var runner = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetTo);
            }
            else
            {
                return _objGuiInterface.GetTo();
            }
        }

        public string GetMessage()
        {
            var runner = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetMessage);
            }
            else
            {
                return _objGuiInterface.GetMessage();
            }
        }

        public bool GetNotifyMe()
        {
            var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetNotifyMe);
            }
            else
            {
                return _objGuiInterface.GetNotifyMe();
            }
        }

        /// <summary>
        /// Stores the result in res before returning it, which behaves the same as returning it
        /// directly as the other getters do.
        /// </summary>
        public bool GetExpireChecked()
        {
            var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                bool res = runner.run(GetExpireChecked);
                return (res);
            }
            else
            {
                bool res = _objGuiInterface.GetExpireChecked();
                return (res);
            }
        }

        public int GetNumberOfDownloads()
        {
            var runner = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetNumberOfDownloads);
            }
            else
            {
                return _objGuiInterface.GetNumberOfDownloads();
            }
        }

        public bool GetMaxDownloadsChecked()
        {
            var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetMaxDownloadsChecked);
            }
            else
            {
                return _objGuiInterface.GetMaxDownloadsChecked();
            }
        }

        /// <summary>
        /// Returns the dialog's current day count exactly as run or the dialog yields it, without
        /// clamping it to the maximum set earlier.
        /// </summary>
        public int GetNumberOfDaysAvailable()
        {
            var runner = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                int res = runner.run(GetNumberOfDaysAvailable);
                return (res);
            }
            else
            {
                int res = _objGuiInterface.GetNumberOfDaysAvailable();
                return (res);
            }
        }

        /// <summary>
        /// Returns the dialog's password string as is; nothing here copies, clears or caches it.
        /// </summary>
        public string GetPassword()
        {
            var runner = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetPassword);
            }
            else
            {
                return _objGuiInterface.GetPassword();
            }
        }

        public bool GetPasswordProtectChecked()
        {
            var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetPasswordProtectChecked);
            }
            else
            {
                return _objGuiInterface.GetPasswordProtectChecked();
            }
        }


        /// <summary>
        /// Returns no result on either path, so a caller cannot tell whether a matching entry
        /// existed for pDisplayName.
        /// </summary>
        public void RemoveAutoCompleteEntry(string pDisplayName)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(RemoveAutoCompleteEntry, pDisplayName);
            }
            else
            {
                _objGuiInterface.RemoveAutoCompleteEntry(pDisplayName);
            }
        }

        #region GroupData AccessType
        /// <summary>
        /// The access type travels as a plain string; no parsing or check against allowed values
        /// happens here, so the dialog receives it exactly as given.
        /// </summary>
        public void SetAccessType(string pAccessType)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetAccessType, pAccessType);
            }
            else
            {
                _objGuiInterface.SetAccessType(pAccessType);
            }
        }

        /// <summary>
        /// Reads back the dialog's current access type through the same run-and-retry pattern as
        /// the other getters.
        /// </summary>
        public string GetAccessType()
        {
            var runner = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetAccessType);
            }
            else
            {
                return _objGuiInterface.GetAccessType();
            }

        }
        #endregion

        #endregion

    }
}
