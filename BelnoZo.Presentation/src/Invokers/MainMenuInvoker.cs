/*
 * Sits between the main-menu form and the rest of the program, and implements the same IMainMenu
 * interface on both sides. Clicks raised by the wrapped form go into private handlers that check
 * MainSwitcher. If a thread switch is required, a handler passes itself to runAsync; otherwise it
 * raises this object's event of the same name. Setter calls from the program go the other way,
 * through GuiSwitcher, before reaching the matching member on the form. The constructor attaches
 * every handler and the form's closed event detaches them all, so forwarding runs from
 * construction until close.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Implements IMainMenu itself while wrapping the IMainMenu held in _objGuiInterface, so
    /// callers can use it in place of the form. The events it declares belong to this object and
    /// are raised only by the forwarding handlers below, not by the wrapped form.
    /// </summary>
    public class MainMenuInvoker : BaseFormInvoker<IMainMenu>, IMainMenu
    {
        /// <summary>
        /// Subscribes seventeen handlers to the form: one for each click event this class
        /// re-exposes, plus closed. Each subscription here has a matching removal in
        /// _objGuiInterface_closed, and a new form event needs both lines.
        /// </summary>
        public MainMenuInvoker(IMainMenu pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.aboutDorneVioClicked += _objGuiInterface_aboutDorneVioClicked;
            _objGuiInterface.addAccountClicked += _objGuiInterface_addAccountClicked;
            _objGuiInterface.connectAllFileserversClicked += _objGuiInterface_connectAllFileserversClicked;
            _objGuiInterface.disconnectAllFileserversClicked += _objGuiInterface_disconnectAllFileserversClicked;
            _objGuiInterface.logonLogoffClicked += _objGuiInterface_logonLogoffClicked;
            _objGuiInterface.myDorneVioClicked += _objGuiInterface_myDorneVioClicked;
            _objGuiInterface.newFileserverClicked += _objGuiInterface_newFileserverClicked;
            _objGuiInterface.dorneVioHomePageClicked += _objGuiInterface_dorneVioHomePageClicked;
            _objGuiInterface.dorneVioSupportClicked += _objGuiInterface_dorneVioSupportClicked;
            _objGuiInterface.optionsClicked += _objGuiInterface_optionsClicked;
            // This handler's name has a different prefix from its siblings, and the removal on
            // close refers to the same name, so a rename must change both places.
            _objGuiInterface.serviceSetupClicked += _GuiInterface_serviceSetupClicked;
            _objGuiInterface.purchaseClicked += _objGuiInterface_purchaseClicked;
            _objGuiInterface.removeAccountClicked += _objGuiInterface_removeAccountClicked;
            _objGuiInterface.syncAllFileserversClicked += _objGuiInterface_syncAllFileserversClicked;
            _objGuiInterface.theftGuardClicked += _objGuiInterface_theftGuardClicked;
            // closed is not re-exposed as an event of this class; its only job here is to trigger
            // the detach below.
            _objGuiInterface.closed += _objGuiInterface_closed;
            _objGuiInterface.exitClicked += _objGuiInterface_exitClicked;
        }

        /// <summary>
        /// Undoes the constructor one line at a time, so the form's events stop calling into this
        /// invoker after close. If a += in the constructor has no -= here, that handler keeps
        /// forwarding clicks after the form closes. The sender argument is ignored.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.aboutDorneVioClicked -= _objGuiInterface_aboutDorneVioClicked;
            _objGuiInterface.addAccountClicked -= _objGuiInterface_addAccountClicked;
            _objGuiInterface.connectAllFileserversClicked -= _objGuiInterface_connectAllFileserversClicked;
            _objGuiInterface.disconnectAllFileserversClicked -= _objGuiInterface_disconnectAllFileserversClicked;
            _objGuiInterface.logonLogoffClicked -= _objGuiInterface_logonLogoffClicked;
            _objGuiInterface.myDorneVioClicked -= _objGuiInterface_myDorneVioClicked;
            _objGuiInterface.newFileserverClicked -= _objGuiInterface_newFileserverClicked;
            _objGuiInterface.dorneVioHomePageClicked -= _objGuiInterface_dorneVioHomePageClicked;
            _objGuiInterface.dorneVioSupportClicked -= _objGuiInterface_dorneVioSupportClicked;
            _objGuiInterface.optionsClicked -= _objGuiInterface_optionsClicked;
            _objGuiInterface.serviceSetupClicked -= _GuiInterface_serviceSetupClicked;
            _objGuiInterface.purchaseClicked -= _objGuiInterface_purchaseClicked;
            _objGuiInterface.removeAccountClicked -= _objGuiInterface_removeAccountClicked;
            _objGuiInterface.syncAllFileserversClicked -= _objGuiInterface_syncAllFileserversClicked;
            _objGuiInterface.theftGuardClicked -= _objGuiInterface_theftGuardClicked;
            // Removing this handler while it is running is allowed for C# events: the invocation
            // already in progress uses the delegate list taken before the removal, and the change
            // only affects later raises.
            _objGuiInterface.closed -= _objGuiInterface_closed;
            _objGuiInterface.exitClicked -= _objGuiInterface_exitClicked;
        }

        /// <summary>
        /// These are the events the program subscribes to. Each one fires after its counterpart on
        /// the form, once MainSwitcher reports that no switch is required. Every raise is guarded
        /// by a null check, so a click with no subscriber does nothing.
        /// </summary>
        public event ClickEventHandler addAccountClicked;
        public event ClickEventHandler exitClicked;
        public event ClickEventHandler newFileserverClicked;
        public event ClickEventHandler syncAllFileserversClicked;
        public event ClickEventHandler connectAllFileserversClicked;
        public event ClickEventHandler disconnectAllFileserversClicked;
        public event ClickEventHandler dorneVioSupportClicked;
        public event ClickEventHandler dorneVioHomePageClicked;
        public event ClickEventHandler aboutDorneVioClicked;
        public event ClickEventHandler optionsClicked;
        public event ClickEventHandler serviceSetupClicked;
        public event ClickEventHandler myDorneVioClicked;
        public event ClickEventHandler theftGuardClicked;
        public event ClickEventHandler logonLogoffClicked;
        /// <summary>
        /// These two pass the form's string argument through unchanged; this class does not
        /// validate it or check it for null.
        /// </summary>
        public event genericEventHandler<string> removeAccountClicked;
        public event genericEventHandler<string> purchaseClicked;

        /// <summary>
        /// Every click handler has this shape. It builds a switcher over MainSwitcher, and if
        /// SwitchRequired is true it hands this same method to runAsync and returns at once. So the
        /// event is raised only by a call that needs no switch. Without the return, the event would
        /// also be raised on the current thread.
        /// </summary>
        private void _objGuiInterface_theftGuardClicked()
        {
            // A new switcher is created on every call; no switcher state is kept between clicks.
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_theftGuardClicked);
                return;
            }

            if (theftGuardClicked != null) theftGuardClicked();
        }

        private void _objGuiInterface_syncAllFileserversClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_syncAllFileserversClicked);
                return;
            }

            if (syncAllFileserversClicked != null) syncAllFileserversClicked();
        }

        /// <summary>
        /// Uses the generic TypeSafeAsyncThreadSwitcher&lt;string&gt; so the string can be handed
        /// to runAsync together with the method. The deferred call then receives the same pEmail.
        /// </summary>
        private void _objGuiInterface_removeAccountClicked(string pEmail)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_removeAccountClicked, pEmail);
                return;
            }

            if (removeAccountClicked != null) removeAccountClicked(pEmail);
        }

        /// <summary>
        /// Follows the same path as removeAccount. For example, a click that carries a string s
        /// ends in purchaseClicked(s) with s unchanged, whether or not runAsync was involved.
        /// </summary>
        private void _objGuiInterface_purchaseClicked(string pEmail)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_purchaseClicked, pEmail);
                return;
            }

            if (purchaseClicked != null) purchaseClicked(pEmail);
        }

        private void _objGuiInterface_optionsClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_optionsClicked);
                return;
            }

            if (optionsClicked != null) optionsClicked();
        }

        /// <summary>
        /// Serves serviceSetupClicked. The switch check and the null-guarded raise are the same as
        /// in the other no-argument handlers.
        /// </summary>
        private void _GuiInterface_serviceSetupClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_GuiInterface_serviceSetupClicked);
                return;
            }

            if (serviceSetupClicked != null) serviceSetupClicked();
        }

        private void _objGuiInterface_dorneVioSupportClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_dorneVioSupportClicked);
                return;
            }

            if (dorneVioSupportClicked != null) dorneVioSupportClicked();
        }

        private void _objGuiInterface_dorneVioHomePageClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_dorneVioHomePageClicked);
                return;
            }

            if (dorneVioHomePageClicked != null) dorneVioHomePageClicked();
        }

        private void _objGuiInterface_newFileserverClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_newFileserverClicked);
                return;
            }

            if (newFileserverClicked != null) newFileserverClicked();
        }

        private void _objGuiInterface_myDorneVioClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_myDorneVioClicked);
                return;
            }

            if (myDorneVioClicked != null) myDorneVioClicked();
        }

        private void _objGuiInterface_logonLogoffClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_logonLogoffClicked);
                return;
            }

            if (logonLogoffClicked != null) logonLogoffClicked();
        }

        private void _objGuiInterface_disconnectAllFileserversClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_disconnectAllFileserversClicked);
                return;
            }

            if (disconnectAllFileserversClicked != null) disconnectAllFileserversClicked();
        }

        private void _objGuiInterface_connectAllFileserversClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_connectAllFileserversClicked);
                return;
            }

            if (connectAllFileserversClicked != null) connectAllFileserversClicked();
        }

        private void _objGuiInterface_addAccountClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_addAccountClicked);
                return;
            }

            if (addAccountClicked != null) addAccountClicked();
        }

        private void _objGuiInterface_aboutDorneVioClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_aboutDorneVioClicked);
                return;
            }

            if (aboutDorneVioClicked != null) aboutDorneVioClicked();
        }

        /// <summary>
        /// Exit also goes through MainSwitcher and only raises exitClicked. Nothing here closes the
        /// form or detaches handlers; that happens only when the form raises closed.
        /// </summary>
        private void _objGuiInterface_exitClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_exitClicked);
                return;
            }

            if (exitClicked != null) exitClicked();
        }

        #region IMainMenu Members

        /// <summary>
        /// The setters run in the opposite direction. The program calls them and they must reach
        /// the form, so they check GuiSwitcher rather than MainSwitcher. When a switch is required,
        /// a setter passes itself and its argument to runAsync and returns; otherwise it calls the
        /// same-named member on the wrapped form.
        /// </summary>
        public void SetHideAddAccount(bool pValue)
        {
            // A bool-typed switcher is needed so that runAsync can carry pValue to the deferred
            // call.
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetHideAddAccount, pValue);
                return;
            }

            // Reached only when GuiSwitcher reports that no switch is required.
            _objGuiInterface.SetHideAddAccount(pValue);
        }

        public void SetHideLogonLogOffAccount(bool pValue)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetHideLogonLogOffAccount, pValue);
                return;
            }

            _objGuiInterface.SetHideLogonLogOffAccount(pValue);
        }

        public void SetHideAccountsInMenu(bool pValue)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetHideAccountsInMenu, pValue);
                return;
            }

            _objGuiInterface.SetHideAccountsInMenu(pValue);
        }

        /// <summary>
        /// The workspace setters each pass a single flag straight to the form. This class keeps no
        /// copy of any flag, so it cannot report the form's current state.
        /// </summary>
        public void SetWorkspaceActivationEnabled(bool pEnabled)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceActivationEnabled, pEnabled);
                return;
            }

            _objGuiInterface.SetWorkspaceActivationEnabled(pEnabled);
        }

        public void SetWorkspaceCreationEnabled(bool pEnabled)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceCreationEnabled, pEnabled);
                return;
            }

            _objGuiInterface.SetWorkspaceCreationEnabled(pEnabled);
        }

        public void SetWorkspacesDisconnected(bool pDisconnected)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspacesDisconnected, pDisconnected);
                return;
            }

            _objGuiInterface.SetWorkspacesDisconnected(pDisconnected);
        }

        /// <summary>
        /// Connected and disconnected are set by separate calls with separate flags. Nothing here
        /// keeps them consistent, so a caller that wants both updated must call both.
        /// </summary>
        public void SetWorkspacesConnected(bool pConnected)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspacesConnected, pConnected);
                return;
            }

            _objGuiInterface.SetWorkspacesConnected(pConnected);
        }

        public void SetWorkspacesSyncable(bool pSyncable)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspacesSyncable, pSyncable);
                return;
            }

            _objGuiInterface.SetWorkspacesSyncable(pSyncable);
        }

        public void SetWorkspacesInitialized(bool pInitialized)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspacesInitialized, pInitialized);
                return;
            }

            _objGuiInterface.SetWorkspacesInitialized(pInitialized);
        }

        /// <summary>
        /// Uses a List&lt;string&gt; switcher so the whole list can be handed to runAsync as the
        /// single argument. A null list is forwarded without a check.
        /// </summary>
        public void SetLoggedOnAccounts(List<string> pAccounts)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetLoggedOnAccounts, pAccounts);
                return;
            }

            _objGuiInterface.SetLoggedOnAccounts(pAccounts);
        }

        /// <summary>
        /// Like the other setters, this forwards its flag without reading or changing it.
        /// </summary>
        public void SetHasAccounts(bool pHasAccounts)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetHasAccounts, pHasAccounts);
                return;
            }

            _objGuiInterface.SetHasAccounts(pHasAccounts);
        }

        /// <summary>
        /// Forwarded like the other flags; which menu items the form shows or hides for this value
        /// is decided in the form.
        /// </summary>
        public void SetExitOnly(bool pValue)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetExitOnly, pValue);
                return;
            }

            _objGuiInterface.SetExitOnly(pValue);
        }

        #endregion
    }
}
