/*
 * Wraps an ILockItem form so that it can be used across threads. Setters and GetDuration pass
 * through GuiSwitcher before reaching the form in _objGuiInterface. The form's lock, cancel and
 * what-is-locking clicks are re-raised as this class's events after a switch on MainSwitcher. The
 * constructor subscribes to the form, and OnClose removes handlers when the form closes.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Implements ILockItem itself so it can replace the form wherever that interface is used.
    /// </summary>
    public class LockItemInvoker : BaseFormInvoker<ILockItem>, ILockItem
    {
        public LockItemInvoker(ILockItem pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.LockClicked += OnLock_Clicked;
            _objGuiInterface.CancelClicked += OnCancel_Clicked;
            _objGuiInterface.closed += OnClose;
            _objGuiInterface.WhatIsLockingInfoClicked += OnWhatIsLocking_Clicked;
        }

        public event ClickEventHandler LockClicked;
        public event ClickEventHandler CancelClicked;
        public event ClickEventHandler WhatIsLockingInfoClicked;

        /// <summary>
        /// If a switch to MainSwitcher is needed, the handler queues itself and returns, so the
        /// event is raised only on a pass where no switch is required.
        /// </summary>
        private void OnCancel_Clicked()
        {
            var ats = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(OnCancel_Clicked);
                return;
            }

            // The null-conditional call skips raising the event when no one is subscribed.
            CancelClicked?.Invoke();
        }

        private void OnLock_Clicked()
        {
            var ats = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(OnLock_Clicked);
                return;
            }

            LockClicked?.Invoke();
        }

        private void OnWhatIsLocking_Clicked()
        {
            var ats = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(OnWhatIsLocking_Clicked);
                return;
            }

            WhatIsLockingInfoClicked?.Invoke();
        }

        /// <summary>
        /// Same switch pattern as the other setters: queue this method with its argument on
        /// GuiSwitcher and return, or else call the form directly.
        /// </summary>
        public void SetHeaderName(string headerPath)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetHeaderName, headerPath);
                return;
            }

            _objGuiInterface.SetHeaderName(headerPath);
        }

        public void SetHeaderPath(string headerPath)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetHeaderPath, headerPath);
                return;
            }

            _objGuiInterface.SetHeaderPath(headerPath);
        }

        public void SetIsFile(bool value)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetIsFile, value);
                return;
            }

            _objGuiInterface.SetIsFile(value);
        }

        /// <summary>
        /// Both arguments travel in one queued call, so the dictionary and the chosen index reach
        /// the form together.
        /// </summary>
        public void SetTimeIntervals(Dictionary<int, string> intervals, int index)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<Dictionary<int, string>, int>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetTimeIntervals, intervals, index);
                return;
            }

            _objGuiInterface.SetTimeIntervals(intervals, index);
        }

        /// <summary>
        /// Uses a synchronous switch so the duration read from the form is returned to the caller
        /// as an int, even when called from another thread.
        /// </summary>
        public int GetDuration()
        {
            var ats = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(GetDuration);
            }
            return _objGuiInterface.GetDuration();
        }

        /// <summary>
        /// Runs on the form's closed event and detaches the lock, cancel and closed handlers from
        /// the form.
        /// </summary>
        private void OnClose(IForm sender)
        {
            _objGuiInterface.LockClicked -= OnLock_Clicked;
            _objGuiInterface.CancelClicked -= OnCancel_Clicked;
            _objGuiInterface.closed -= OnClose;
        }
    }
}
