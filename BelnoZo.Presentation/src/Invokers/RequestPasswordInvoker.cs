/*
 * Wraps a password-prompt form. OK and Cancel clicks are re-raised as this object's events on the
 * base class's MainSwitcher. GetPassword reads the entered password back through GuiSwitcher, and
 * SetAccount and SetWorkspace push display text to the form the same way. The constructor
 * subscribes to the form's two clicks and its closed event, and the closed handler detaches all
 * three, itself included. Getters return the value produced by run; setters hand their argument to
 * runAsync and return.
 */
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class RequestPasswordInvoker : BaseFormInvoker<IRequestPassword>, IRequestPassword
    {
        public RequestPasswordInvoker(IRequestPassword pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.okClicked += new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Detaching in the closed handler stops further relays. New delegates to the same method
        /// and instance match those added in the constructor.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.okClicked -= new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }
        #region IRequestPassword Members

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler okClicked;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler cancelClicked;
        private void _objGuiInterface_okClicked()
        {
            // Off the main switcher's thread, the handler queues itself and returns. The
            // re-entered call raises okClicked, which does nothing without subscribers.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_okClicked);
                return;
            }

            okClicked?.Invoke();
        }

        private void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            cancelClicked?.Invoke();
        }

        public string GetPassword()
        {
            // When a switch is needed, run executes GetPassword again on the GUI side and its
            // string is returned here; otherwise the form is asked directly.
            TypeSafeThreadSwitcher<string> threadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(GetPassword);
            }

            return _objGuiInterface.GetPassword();
        }

        public void SetAccount(string pEmail)
        {
            // SetAccount takes an email string and, like SetWorkspace, returns right after the
            // hand-off with no result.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(SetAccount, pEmail);
                return;
            }

            _objGuiInterface.SetAccount(pEmail);
        }

        public void SetWorkspace(string pLabel)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(SetWorkspace, pLabel);
                return;
            }

            _objGuiInterface.SetWorkspace(pLabel);
        }

        #endregion
    }
}
