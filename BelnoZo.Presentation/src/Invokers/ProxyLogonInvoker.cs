/*
 * Wraps a proxy-logon form behind the same interface so callers on any thread can use it. Reads of
 * the user name, password and credentials and writes of the URL and credentials go through the
 * base class's GuiSwitcher. The form's OK and Cancel clicks are re-raised as this object's own
 * events through a static worker switcher. The constructor subscribes to the form's click and
 * closed events, and the closed handler removes all three, itself included. Every member follows
 * one pattern: ask a fresh switcher whether a switch is needed; if so, hand this same method to it
 * and return; otherwise act directly.
 */
using System.Net;
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class ProxyLogonInvoker : BaseFormInvoker<IProxyLogon> ,IProxyLogon
    {
        public ProxyLogonInvoker(IProxyLogon pGuiInterface) : base(pGuiInterface)
        {
            // Each subscription is paired with a removal in _objGuiInterface_closed. Removing with
            // a new delegate works because delegates to the same method on the same instance
            // compare equal.
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.okClicked += new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.okClicked -= new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Exposes the one worker switcher shared by every instance and subclass. The click
        /// handlers use it, where the other invokers use MainSwitcher.
        /// </summary>
        protected static ThreadSwitcher WorkerSwitcher { get { return _objWorkerThreadSwitcher; } }

        /// <summary>
        /// Created by the factory under a fixed name and held in a static field, so every logon
        /// invoker queues its click events on the same switcher.
        /// </summary>
        private static ThreadSwitcher _objWorkerThreadSwitcher = ThreadSwitcherFactory.Create("ProxyLogonFormHandler");

        #region IProxyLogon Members

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler cancelClicked;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler okClicked;

        private void _objGuiInterface_okClicked()
        {
            // Off the worker switcher's thread, the handler re-queues itself and returns, so the
            // line past the check runs only when no switch is reported. With no subscribers,
            // okClicked?.Invoke does nothing.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(WorkerSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_okClicked);
                return;
            }

            okClicked?.Invoke();
        }

        private void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(WorkerSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            cancelClicked?.Invoke();
        }

        public string getUserName()
        {
            // Getters use run and return its result, so the value read on the GUI side by the
            // re-entered call flows back to this caller.
            TypeSafeThreadSwitcher<string> threadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getUserName);
            }

            return _objGuiInterface.getUserName();
        }

        public string GetPassword()
        {
            TypeSafeThreadSwitcher<string> threadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(GetPassword);
            }

            return _objGuiInterface.GetPassword();
        }

        public NetworkCredential getCredentials()
        {
            TypeSafeThreadSwitcher<NetworkCredential> threadSwitcher = new TypeSafeThreadSwitcher<NetworkCredential>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getCredentials);
            }

            return _objGuiInterface.getCredentials();
        }

        public void setUrl(string pValue)
        {
            // Setters capture pValue in the runAsync call and return right after the hand-off with
            // no result. The re-entered setUrl then applies the captured value to the form.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setUrl, pValue);
                return;
            }

            _objGuiInterface.setUrl(pValue);
        }

        public void setCredentials(NetworkCredential pValue)
        {
            TypeSafeAsyncThreadSwitcher<NetworkCredential> threadSwitcher = new TypeSafeAsyncThreadSwitcher<NetworkCredential>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setCredentials, pValue);
                return;
            }

            _objGuiInterface.setCredentials(pValue);
        }

        #endregion
    }
}
