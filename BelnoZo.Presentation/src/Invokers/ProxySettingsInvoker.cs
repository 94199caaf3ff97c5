/*
 * Lets code on other threads drive a proxy-settings form through IProxySettings. Each getter and
 * setter re-enters itself on the base class's GuiSwitcher when called from another thread, then
 * forwards to the wrapped form. This covers the proxy setting, type, server address, port,
 * credentials flag, user name and password. The form's OK and Cancel clicks are re-raised as this
 * object's events on MainSwitcher. Getters return the value produced through run, and setters hand
 * their argument to runAsync and return. Event subscriptions are made in the constructor and
 * removed only in the finalizer, since this class has no closed handler.
 */
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Keeps no fields of its own; all proxy state lives in the wrapped _objGuiInterface held by
    /// the base class.
    /// </summary>
    public class ProxySettingsInvoker : BaseFormInvoker<IProxySettings>, IProxySettings
    {
        public ProxySettingsInvoker(IProxySettings pGuiInterface) : base(pGuiInterface)
        {
            // These handlers stay attached for as long as the invoker lives; the finalizer is the
            // only place they are removed.
            _objGuiInterface.cancelClicked += new ClickEventHandler(pGuiInterface_cancelClicked);
            _objGuiInterface.okClicked += new ClickEventHandler(pGuiInterface_okClicked);
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread rather than on either switcher, and
        /// only touches event subscriptions. A new delegate removes the one added because delegates
        /// to the same method and instance compare equal.
        /// </summary>
        ~ProxySettingsInvoker()
        {
            _objGuiInterface.cancelClicked -= new ClickEventHandler(pGuiInterface_cancelClicked);
            _objGuiInterface.okClicked -= new ClickEventHandler(pGuiInterface_okClicked);
        }

        private void pGuiInterface_okClicked()
        {
            // Click notifications go to MainSwitcher, not GuiSwitcher. Off that thread the handler
            // queues itself and returns, so okClicked is raised by the re-entered call.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(pGuiInterface_okClicked);
                return;
            }

            // Null-conditional invoke: when nobody has subscribed, the click is dropped without
            // error.
            okClicked?.Invoke();
        }

        private void pGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(pGuiInterface_cancelClicked);
                return;
            }

            cancelClicked?.Invoke();
        }

        #region IProxySettings Members

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler okClicked;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler cancelClicked;

        public GUIProxySetting getSelectedProxySetting()
        {
            // Read pattern: when a switch is needed, run calls this same method on the GUI side
            // and passes its return value back; otherwise the form is read directly.
            TypeSafeThreadSwitcher<GUIProxySetting> threadSwitcher = new TypeSafeThreadSwitcher<GUIProxySetting>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getSelectedProxySetting);
            }

            return _objGuiInterface.getSelectedProxySetting();
        }

        public void setSelectedProxySetting(GUIProxySetting pSelectedProxySetting)
        {
            // Write pattern: the argument is captured in the runAsync call and applied to the form
            // by the re-entered call. The caller returns straight after the hand-off.
            TypeSafeAsyncThreadSwitcher<GUIProxySetting> threadSwitcher = new TypeSafeAsyncThreadSwitcher<GUIProxySetting>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setSelectedProxySetting, pSelectedProxySetting);
                return;
            }

            _objGuiInterface.setSelectedProxySetting(pSelectedProxySetting);
        }

        public GUIProxyType getSelectedProxyType()
        {
            // The generic argument fixes the result type per method, so the delegate passed to run
            // must be a parameterless method returning GUIProxyType.
            TypeSafeThreadSwitcher<GUIProxyType> threadSwitcher = new TypeSafeThreadSwitcher<GUIProxyType>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getSelectedProxyType);
            }

            return _objGuiInterface.getSelectedProxyType();
        }

        public void setSelectedProxyType(GUIProxyType pSelectedProxyType)
        {
            TypeSafeAsyncThreadSwitcher<GUIProxyType> threadSwitcher = new TypeSafeAsyncThreadSwitcher<GUIProxyType>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setSelectedProxyType, pSelectedProxyType);
                return;
            }

            _objGuiInterface.setSelectedProxyType(pSelectedProxyType);
        }

        public string getProxyServerAddress()
        {
            TypeSafeThreadSwitcher<string> threadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getProxyServerAddress);
            }

            return _objGuiInterface.getProxyServerAddress();
        }

        public void setProxyServerAddress(string pProxyServerAddress)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setProxyServerAddress, pProxyServerAddress);
                return;
            }

            _objGuiInterface.setProxyServerAddress(pProxyServerAddress);
        }

        public int getProxyServerPort()
        {
            // The port comes back as an int exactly as the form reports it; no range check or
            // conversion is applied here.
            TypeSafeThreadSwitcher<int> threadSwitcher = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getProxyServerPort);
            }

            return _objGuiInterface.getProxyServerPort();
        }

        public void setProxyServerPort(int pProxyServerPort)
        {
            // The port is forwarded unchanged, so values outside 0 to 65535 are not rejected by
            // this method.
            TypeSafeAsyncThreadSwitcher<int> threadSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setProxyServerPort, pProxyServerPort);
                return;
            }

            _objGuiInterface.setProxyServerPort(pProxyServerPort);
        }

        public bool getCredentialsRequired()
        {
            // The credentials flag is read independently of the user name and password fields.
            TypeSafeThreadSwitcher<bool> threadSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getCredentialsRequired);
            }

            return _objGuiInterface.getCredentialsRequired();
        }

        public void setCredentialsRequired(bool pCredentialsRequired)
        {
            // Setting the flag to false here does not clear the stored user name or password;
            // those have their own setters.
            TypeSafeAsyncThreadSwitcher<bool> threadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setCredentialsRequired, pCredentialsRequired);
                return;
            }

            _objGuiInterface.setCredentialsRequired(pCredentialsRequired);
        }

        public string getProxyUsername()
        {
            TypeSafeThreadSwitcher<string> threadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getProxyUsername);
            }

            return _objGuiInterface.getProxyUsername();
        }

        public void setProxyUsername(string pProxyUsername)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setProxyUsername, pProxyUsername);
                return;
            }

            _objGuiInterface.setProxyUsername(pProxyUsername);
        }

        public string getProxyPassword()
        {
            // The password travels as a plain string through the switcher in both directions, the
            // same way as the user name.
            TypeSafeThreadSwitcher<string> threadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                return threadSwitcher.run(getProxyPassword);
            }

            return _objGuiInterface.getProxyPassword();
        }

        public void setProxyPassword(string pProxyPassword)
        {
            // Like every setter here, this returns before the re-entered call has necessarily
            // applied the value, since only runAsync is called.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(setProxyPassword, pProxyPassword);
                return;
            }

            _objGuiInterface.setProxyPassword(pProxyPassword);
        }
        #endregion
    }
}
