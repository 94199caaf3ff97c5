/*
 * Wraps a proxy credential form so other threads can drive it. The form's clear, clear-all and
 * close clicks are relayed onto the MainSwitcher thread and re-raised as this class's events.
 * Credential lists are pushed to the form on the GuiSwitcher thread without waiting, and the
 * selected user name is read back by blocking on that thread. On close, all four handlers wired in
 * the constructor are detached.
 */
namespace BelnoZo.Presentation.Invokers
{
    using BelnoZo.Presentation.Interfaces;
    using Utilities;
    using Utilities.Threading;
    using System.Collections.Generic;

    public class ProxyCredentialResetterInvoker : BaseFormInvoker<IProxyCredentialResetter>, IProxyCredentialResetter
    {
        public ProxyCredentialResetterInvoker(IProxyCredentialResetter pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.closeClicked += _objGuiInterface_closeClicked;
            _objGuiInterface.clearAllClicked += _objGuiInterface_clearAllClicked;
            _objGuiInterface.clearClicked += _objGuiInterface_clearClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Removes each handler the constructor added, including this one, so the closed form keeps
        /// no references to the invoker.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.closeClicked -= _objGuiInterface_closeClicked;
            _objGuiInterface.clearAllClicked -= _objGuiInterface_clearAllClicked;
            _objGuiInterface.clearClicked -= _objGuiInterface_clearClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        #region IProxyCredentialResetter Members

        public event ClickEventHandler clearClicked;

        public event ClickEventHandler clearAllClicked;

        public event ClickEventHandler closeClicked;

        /// <summary>
        /// Called on the form's thread, this queues a second call on the main thread and returns;
        /// that second call raises clearClicked, or does nothing when no one has subscribed.
        /// </summary>
        private void _objGuiInterface_clearClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_clearClicked);
                return;
            }

            if (clearClicked != null)
            {
                clearClicked();
            }
        }

        private void _objGuiInterface_clearAllClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_clearAllClicked);
                return;
            }

            if (clearAllClicked != null)
            {
                clearAllClicked();
            }
        }

        private void _objGuiInterface_closeClicked()
        {
            TypeSafeAsyncThreadSwitcher _objThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);

            if (_objThreadSwitcher.SwitchRequired)
            {
                _objThreadSwitcher.runAsync(_objGuiInterface_closeClicked);
                return;
            }

            if (closeClicked != null)
            {
                closeClicked();
            }
        }

        /// <summary>
        /// The same List instance is handed to the form later on the GUI thread, so changes the
        /// caller makes to it after this returns may show up in what the form receives.
        /// </summary>
        public void SetCredentials(List<string> pUserNames)
        {
            TypeSafeAsyncThreadSwitcher<List<string>> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetCredentials, pUserNames);
                return;
            }

            _objGuiInterface.SetCredentials(pUserNames);
        }

        /// <summary>
        /// Blocks the caller until the form's selection has been read on the GUI thread, and
        /// returns what the form returns.
        /// </summary>
        public string getSelectedUserName()
        {
            TypeSafeThreadSwitcher<string> _objGuiSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                return _objGuiSwitcher.run(getSelectedUserName);
            }

            return _objGuiInterface.getSelectedUserName();
        }
        #endregion

    }
}
