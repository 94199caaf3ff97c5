/*
 * Wraps a remove-workspace confirmation form. Its Remove Workspace and Cancel clicks become this
 * object's events, raised on the base class's MainSwitcher. SetWorkspaceLabel and SetAccount push
 * text to the form on the GuiSwitcher. The constructor subscribes to both clicks and the closed
 * event, and the closed handler removes all three, itself included. Every member first asks a new
 * switcher whether a thread switch is needed and, if so, hands itself over and returns.
 */
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class RemoveWorkspaceInvoker : BaseFormInvoker<IRemoveWorkspace>, IRemoveWorkspace
    {
        public RemoveWorkspaceInvoker(IRemoveWorkspace pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.removeWorkspaceClicked += new ClickEventHandler(_objGuiInterface_removeWorkspaceClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Once the form closes, nothing further is relayed. Removal with a new delegate matches
        /// the one added because delegate equality compares both method and target.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.removeWorkspaceClicked -= new ClickEventHandler(_objGuiInterface_removeWorkspaceClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        #region IRemoveWorkspace Members

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler removeWorkspaceClicked;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler cancelClicked;

        private void _objGuiInterface_removeWorkspaceClicked()
        {
            // Two passes: the first call, made off the main switcher's thread, queues this method.
            // The second call raises removeWorkspaceClicked, or does nothing if nobody subscribed.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_removeWorkspaceClicked);
                return;
            }

            removeWorkspaceClicked?.Invoke();
        }

        private void _objGuiInterface_cancelClicked()
        {
            // Cancel follows the same re-queue-then-raise flow on MainSwitcher as the remove
            // handler.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            cancelClicked?.Invoke();
        }

        public void SetWorkspaceLabel(string pLabel)
        {
            // Each setter captures its string in its own runAsync call and returns straight after.
            // SetAccount below takes the same path with the account text.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(SetWorkspaceLabel, pLabel);
                return;
            }

            _objGuiInterface.SetWorkspaceLabel(pLabel);
        }

        public void SetAccount(string pAccount)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(SetAccount, pAccount);
                return;
            }

            _objGuiInterface.SetAccount(pAccount);
        }

        #endregion
    }
}
