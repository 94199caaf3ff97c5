/*
 * Wraps an IUnlockItem form for use across threads. Unlock, cancel and lock-information clicks
 * from the form are re-raised as this class's events after switching to MainSwitcher. The setters
 * that fill in the lock details (auto-unlock flag, expiration date, header name and path, file
 * flag, owner and location) are forwarded to the form after switching to GuiSwitcher. Each method
 * tests SwitchRequired, re-enters itself through the switcher when it is true, and otherwise does
 * the work directly. OnClose detaches handlers once the form reports it has closed.
 */
using IO.Path;
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class UnlockItemInvoker : BaseFormInvoker<IUnlockItem>, IUnlockItem
    {
        public UnlockItemInvoker(IUnlockItem pGuiInterface) : base(pGuiInterface)
        {
            // The removals in OnClose must be kept in step with the subscriptions made here.
            _objGuiInterface.UnlockClicked += OnUnlock_Clicked;
            _objGuiInterface.CancelClicked += OnCancel_Clicked;
            _objGuiInterface.closed += OnClose;

            _objGuiInterface.WhatIsLockingInfoClicked += OnWhatIsLocking_Clicked;
        }

        public event ClickEventHandler UnlockClicked;
        public event ClickEventHandler CancelClicked;
        public event ClickEventHandler WhatIsLockingInfoClicked;

        /// <summary>
        /// The null-conditional Invoke raises nothing when no handler is attached, so the click is
        /// dropped quietly.
        /// </summary>
        private void OnCancel_Clicked()
        {
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(OnCancel_Clicked);
                return;
            }

            CancelClicked?.Invoke();
        }

        /// <summary>
        /// Raises UnlockClicked only from the call that finds no switch required; the earlier call
        /// just hands itself to runAsync.
        /// </summary>
        private void OnUnlock_Clicked()
        {
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(OnUnlock_Clicked);
                return;
            }

            UnlockClicked?.Invoke();
        }

        /// <summary>
        /// Raises WhatIsLockingInfoClicked on the MainSwitcher side, in the same way as the unlock
        /// and cancel handlers.
        /// </summary>
        private void OnWhatIsLocking_Clicked()
        {
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(OnWhatIsLocking_Clicked);
                return;
            }

            WhatIsLockingInfoClicked?.Invoke();
        }


        /// <summary>
        /// Each setter forwards one value. The switcher's type argument must match the parameter
        /// type so the method itself can be passed back to runAsync.
        /// </summary>
        public void SetAutoUnlock(bool unlock)
        {
            TypeSafeAsyncThreadSwitcher<bool> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetAutoUnlock, unlock);
                return;
            }
            _objGuiInterface.SetAutoUnlock(unlock);
        }

        /// <summary>
        /// The date arrives already as a string; this method does no parsing or formatting.
        /// </summary>
        public void SetExpirationDate(string date)
        {
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetExpirationDate, date);
                return;
            }
            _objGuiInterface.SetExpirationDate(date);
        }

        /// <summary>
        /// SetHeaderName and SetHeaderPath both take a string named headerPath, and each forwards
        /// it only to its own method on the form.
        /// </summary>
        public void SetHeaderName(string headerPath)
        {
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetHeaderName, headerPath);
                return;
            }
            _objGuiInterface.SetHeaderName(headerPath);
        }

        public void SetHeaderPath(string headerPath)
        {
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetHeaderPath, headerPath);
                return;
            }
            _objGuiInterface.SetHeaderPath(headerPath);
        }

        /// <summary>
        /// The flag is passed to the form as given; nothing here derives it.
        /// </summary>
        public void SetIsFile(bool value)
        {
            TypeSafeAsyncThreadSwitcher<bool> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetIsFile, value);
                return;
            }
            _objGuiInterface.SetIsFile(value);
        }

        /// <summary>
        /// The owner string is forwarded under the parameter name ownner and is otherwise
        /// unchanged.
        /// </summary>
        public void SetLockOwner(string ownner)
        {
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetLockOwner, ownner);
                return;
            }
            _objGuiInterface.SetLockOwner(ownner);

        }

        /// <summary>
        /// The location string is forwarded to the form as given, through GuiSwitcher like the
        /// other setters.
        /// </summary>
        public void SetLockLocation(string location)
        {
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetLockLocation, location);
                return;
            }
            _objGuiInterface.SetLockLocation(location);

        }

        /// <summary>
        /// Runs when the form reports it has closed. It removes the unlock, cancel and closed
        /// subscriptions, and removing closed stops this handler from running again for the same
        /// form.
        /// </summary>
        private void OnClose(IForm sender)
        {
            _objGuiInterface.UnlockClicked -= OnUnlock_Clicked;
            _objGuiInterface.CancelClicked -= OnCancel_Clicked;
            _objGuiInterface.closed -= OnClose;
        }
    }
}
