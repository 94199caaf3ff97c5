/*
 * Wraps the IStatusIcon GUI object. It relays ten kinds of user action up to the rest of the
 * program and sends a set of display commands down to the icon. Each GUI event is caught by a
 * private handler that re-runs itself through MainSwitcher when a switch is needed, then raises
 * the matching public event with the same arguments. Each public command method does the reverse
 * through GuiSwitcher and then calls the member of the same name on the wrapped object. This class
 * derives from BaseInvoker rather than BaseFormInvoker, and it subscribes in the constructor
 * without ever unsubscribing.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;
using System.Collections.Generic;

namespace BelnoZo.Presentation.Invokers
{
    public class StatusIconInvoker : BaseInvoker<BelnoZo.Presentation.Interfaces.IStatusIcon>, BelnoZo.Presentation.Interfaces.IStatusIcon
    {

        /// <summary>
        /// There are six parameterless click events, the parameterless load, and three events with
        /// string, string-string-bool and string payloads. Each one is raised only from its
        /// matching private handler below.
        /// </summary>
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler doubleClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler openClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler exitClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler optionClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler syncAllClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler accountToLogOnLogOffClicked;
        public event BelnoZo.Presentation.Interfaces.genericEventHandler load;
        public event BelnoZo.Presentation.Interfaces.genericEventHandler<string> manageIgnoresClicked;
        public event BelnoZo.Presentation.Interfaces.genericEventHandler<string, string, bool> ignoresClicked;
        public event BelnoZo.Presentation.Interfaces.genericEventHandler<string> removeAccountClicked;

        public StatusIconInvoker(BelnoZo.Presentation.Interfaces.IStatusIcon pGuiInterface) : 
          base(pGuiInterface)
        {
            // Every GUI event is wired to one private relay. Note that optionClicked is routed to
            // the relay named for preferences, which in turn raises optionClicked.
            this._objGuiInterface.doubleClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_doubleClicked);
            this._objGuiInterface.load += new BelnoZo.Presentation.Interfaces.genericEventHandler(this._objGuiInterface_load);
            this._objGuiInterface.exitClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_ExitClicked);
            this._objGuiInterface.openClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_OpenClicked);
            this._objGuiInterface.optionClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_preferencesClicked);
            this._objGuiInterface.manageIgnoresClicked += new BelnoZo.Presentation.Interfaces.genericEventHandler<string>(this._objGuiInterface_manageIgnoresClicked);
            this._objGuiInterface.ignoresClicked += new BelnoZo.Presentation.Interfaces.genericEventHandler<string, string, bool>(this._objGuiInterface_ignoresClicked);
            this._objGuiInterface.syncAllClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_syncAllClicked);
            this._objGuiInterface.accountToLogOnLogOffClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_accountToLogOnLogOffClicked);
            // No closed event is subscribed, so all ten links stay in place while the wrapped
            // object holds them.
            this._objGuiInterface.removeAccountClicked += new BelnoZo.Presentation.Interfaces.genericEventHandler<string>(this._objGuiInterface_removeAccountClicked);
        }
        
        private void _objGuiInterface_preferencesClicked()
        {
            // There is no argument to carry, so the non-generic switcher is used and runAsync
            // receives only the method group, converted to its func delegate.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_preferencesClicked));
            }
            else
            {
                // This takes a snapshot of the delegate list. Handlers added or removed after this
                // line affect later clicks, not this one.
                var handler = this.optionClicked;
                if (handler != null)
                    handler();
            }
        }

        private void _objGuiInterface_removeAccountClicked(string accountEmail)
        {
            // The email string queued here is the one later handed to removeAccountClicked. A null
            // email is not rejected; the relay still runs and passes null on.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this._objGuiInterface_removeAccountClicked), accountEmail);
            }
            else
            {
                var handler = this.removeAccountClicked;
                if (handler != null)
                    handler(accountEmail);
            }
        }

        private void _objGuiInterface_accountToLogOnLogOffClicked()
        {
            // When a switch is required, this call only queues itself. The public event is raised
            // from the queued run, not from this one.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_accountToLogOnLogOffClicked));
            }
            else
            {
                var handler = this.accountToLogOnLogOffClicked;
                if (handler != null)
                    handler();
            }
        }

        private void _objGuiInterface_syncAllClicked()
        {
            // This has the same relay shape as the other parameterless clicks; the only difference
            // is which public event it raises.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_syncAllClicked));
            }
            else
            {
                var handler = this.syncAllClicked;
                if (handler != null)
                    handler();
            }
        }

        private void _objGuiInterface_OpenClicked()
        {
            // openClicked is raised through MainSwitcher like every other GUI notification, so its
            // subscribers run on the MainSwitcher side.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_OpenClicked));
            }
            else
            {
                var handler = this.openClicked;
                if (handler != null)
                    handler();
            }
        }

        private void _objGuiInterface_ExitClicked()
        {
            // exitClicked subscribers are reached through the same switch as the other menu
            // clicks; nothing here treats exit differently.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_ExitClicked));
            }
            else
            {
                var handler = this.exitClicked;
                if (handler != null)
                    handler();
            }
        }
        
        private void _objGuiInterface_doubleClicked()
        {
            // The double-click relay is a separate path from openClicked. Each has its own
            // subscription and its own public event.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_doubleClicked));
            }
            else
            {
                var handler = this.doubleClicked;
                if (handler != null)
                    handler();
            }
        }

        private void _objGuiInterface_ignoresClicked(string arg1, string arg2, bool arg3)
        {
            // All three arguments are queued together and reach ignoresClicked in the same order:
            // arg1, arg2, arg3.
            TypeSafeAsyncThreadSwitcher<string, string, bool> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string, string, bool>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string, string, bool>.func(this._objGuiInterface_ignoresClicked), arg1, arg2, arg3);
            }
            else
            {
                var handler = this.ignoresClicked;
                if (handler != null)
                    handler(arg1, arg2, arg3);
            }
        }

        private void _objGuiInterface_manageIgnoresClicked(string arg1)
        {
            // This is the single-string counterpart of the ignores relay. The string is passed to
            // manageIgnoresClicked without being looked at.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this._objGuiInterface_manageIgnoresClicked), arg1);
            }
            else
            {
                var handler = this.manageIgnoresClicked;
                if (handler != null)
                    handler(arg1);
            }
        }
        
        public void Show()
        {
            // Show is a command to the icon, so it goes through GuiSwitcher. It takes no argument,
            // so it uses the non-generic switcher.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this.Show));
            }
            else
            {
                this._objGuiInterface.Show();
            }
        }
        
        /// <summary>
        /// The GUI's load notification is relayed like a click, through MainSwitcher and with no
        /// payload.
        /// </summary>
        private void _objGuiInterface_load()
        {
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_load));
            }
            else
            {
                var handler = this.load;
                if (handler != null)
                    handler();
            }
        }
        
        public void AddQuickIgnores(Dictionary<string, Dictionary<string, bool>> pValue)
        {
            // The nested dictionary type has to be spelled out in full for both the switcher and
            // its func delegate, so that the queued call matches the signature of AddQuickIgnores.
            TypeSafeAsyncThreadSwitcher<Dictionary<string, Dictionary<string, bool>>> threadSwitcher = new TypeSafeAsyncThreadSwitcher<Dictionary<string, Dictionary<string, bool>>>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<Dictionary<string, Dictionary<string, bool>>>.func(this.AddQuickIgnores), pValue);
            }
            else
            {
                this._objGuiInterface.AddQuickIgnores(pValue);
            }
        }
        
        public void RemoveQuickIgnores(string workspaceName)
        {
            // Takes a single workspace name and forwards it to the wrapped icon unchanged.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this.RemoveQuickIgnores), workspaceName);
            }
            else
            {
                this._objGuiInterface.RemoveQuickIgnores(workspaceName);
            }
        }

        public void SetVersion(string pVersion)
        {
            // The version string reaches the icon only on the GuiSwitcher side. If a switch is
            // needed, this call returns right after queuing.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this.SetVersion), pVersion);
            }
            else
            {
                this._objGuiInterface.SetVersion(pVersion);
            }
        }
        
        public void SetExitOnly(bool pValue)
        {
            // This bool setter, and the two below it, follow the same route: queue through
            // GuiSwitcher when needed, otherwise call the wrapped icon directly.
            TypeSafeAsyncThreadSwitcher<bool> threadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(this.SetExitOnly), pValue);
            }
            else
            {
                this._objGuiInterface.SetExitOnly(pValue);
            }
        }

        public void SetHideLogonLogoff(bool pValue)
        {
            TypeSafeAsyncThreadSwitcher<bool> threadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(this.SetHideLogonLogoff), pValue);
            }
            else
            {
                this._objGuiInterface.SetHideLogonLogoff(pValue);
            }
        }
        
        public void SetHideSyncAll(bool pValue)
        {
            TypeSafeAsyncThreadSwitcher<bool> threadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(this.SetHideSyncAll), pValue);
            }
            else
            {
                this._objGuiInterface.SetHideSyncAll(pValue);
            }
        }
        
        public void updateIcon(GUIStatusIconState pState)
        {
            // The icon state is queued as a single typed argument, so the queued run calls
            // updateIcon again with the same value.
            TypeSafeAsyncThreadSwitcher<GUIStatusIconState> threadSwitcher = new TypeSafeAsyncThreadSwitcher<GUIStatusIconState>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<GUIStatusIconState>.func(this.updateIcon), pState);
            }
            else
            {
                this._objGuiInterface.updateIcon(pState);
            }
        }
        
        public void SetAccounts(List<string> accountEmails)
        {
            // The account list reference is handed on as given, and nothing here checks it for
            // null or emptiness.
            TypeSafeAsyncThreadSwitcher<List<string>> threadSwitcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<List<string>>.func(this.SetAccounts), accountEmails);
            }
            else
            {
                this._objGuiInterface.SetAccounts(accountEmails);
            }
        }
        
        public void ShowNotification(ISpecificNotification notification)
        {
            // There are two ShowNotification overloads. In each, the method group
            // this.ShowNotification is converted to a func delegate whose parameter type selects
            // the overload. A queued ISpecificNotification call therefore comes back to this
            // overload and not the INotification one.
            TypeSafeAsyncThreadSwitcher<ISpecificNotification> threadSwitcher = new TypeSafeAsyncThreadSwitcher<ISpecificNotification>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<ISpecificNotification>.func(this.ShowNotification), notification);
            }
            else
            {
                this._objGuiInterface.ShowNotification(notification);
            }
        }

        public void ShowNotification(INotification notification)
        {
            // The INotification overload follows the same route, queued through a switcher typed
            // on INotification so that it returns here.
            TypeSafeAsyncThreadSwitcher<INotification> threadSwitcher = new TypeSafeAsyncThreadSwitcher<INotification>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<INotification>.func(this.ShowNotification), notification);
            }
            else
            {
                this._objGuiInterface.ShowNotification(notification);
            }
        }
    }
}
