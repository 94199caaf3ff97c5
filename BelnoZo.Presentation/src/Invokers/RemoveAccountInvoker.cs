/*
 * Wraps a remove-account confirmation form. Its OK and Cancel clicks are re-raised as this
 * object's events on the base class's MainSwitcher, and SetEmailAddress passes the address to the
 * form on the GuiSwitcher. The constructor subscribes to the form's two clicks and its closed
 * event. All three subscriptions, the closed handler included, are removed once the form closes.
 */
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class RemoveAccountInvoker : BaseFormInvoker<IRemoveAccount>, IRemoveAccount
    {
        public RemoveAccountInvoker(IRemoveAccount pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.okClicked += new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Removing with fresh delegates works because delegates to the same method and instance
        /// compare equal. After this runs, later clicks on the form no longer reach this invoker.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.okClicked -= new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        #region IRemoveAccount Members

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler okClicked;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler cancelClicked;

        private void _objGuiInterface_cancelClicked()
        {
            // Off the main switcher's thread, the handler re-queues itself through runAsync and
            // exits. cancelClicked is then raised once, from the re-entered call.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            cancelClicked?.Invoke();
        }

        private void _objGuiInterface_okClicked()
        {
            // Same two-pass flow as the cancel handler; only the event raised differs.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_okClicked);
                return;
            }
            okClicked?.Invoke();
        }

        public void SetEmailAddress(string pValue)
        {
            // The address is captured by runAsync and applied to the form by the re-entered call.
            // Nothing is returned, so the caller gets no signal of when the address is shown.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(SetEmailAddress, pValue);
                return;
            }

            _objGuiInterface.SetEmailAddress(pValue);
        }

        #endregion
    }
}
