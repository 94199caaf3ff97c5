/*
 * Connects a dashboard form to the code that drives it, and forwards calls in both directions
 * across threads while implementing the same IDashboard interface as the form. The form passed to
 * the constructor goes to the base class and is used here as _objGuiInterface. Events coming from
 * the form are caught by private handlers. Each handler builds a switcher on MainSwitcher, hands
 * itself off when a switch is required, and otherwise raises the public event of this class that
 * has the same name. Public methods and property setters go the other way: they build a switcher
 * on GuiSwitcher, hand themselves off when needed, and otherwise call the matching member of the
 * form. The constructor attaches the handlers, and the form's closed event detaches them.
 */
using BelnoZo.Presentation.Interfaces;
using System;
using System.Collections.Generic;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// The wrapper class for simple access to BaseFormInvoker.
    /// </summary>
    public class DashboardInvoker :
        BaseFormInvoker<IDashboard>,
        IDashboard
    {
        /// <summary>
        /// Consumers subscribe to these public events, not to the form's own events, so their
        /// handlers run only after the handler below has passed the MainSwitcher check. Each
        /// string-only event passes on the single string the form gave its handler, unchanged.
        /// </summary>
        public event genericEventHandler<string> workspaceOpenClicked;
        public event genericEventHandler<string> workspaceRetryClicked;
        public event genericEventHandler<string> workspaceGetHelpClicked;
        public event genericEventHandler<string> workspaceOpenWebInterfaceClicked;
        public event genericEventHandler<string> workspaceInviteGuestsClicked;
        /// <summary>
        /// Two-string events carry the vault name first and the label second, in the order the
        /// import handlers receive them from the form.
        /// </summary>
        public event genericEventHandler<string, string> workspaceImportAsSyncedVaultClicked;
        public event genericEventHandler<string, string> workspaceMainImportClicked;
        public event genericEventHandler<string, string> workspaceImportAsSyncedFolderClicked;
        public event genericEventHandler<string, string> workspaceImportAsWebDriveClicked;
        public event genericEventHandler<string> workspaceUsersAndPermissionsClicked;
        public event genericEventHandler<string> workspaceRemoveClicked;
        public event genericEventHandler<string> workspaceSuspendClicked;
        public event genericEventHandler<string> workspaceManageIgnoresClicked;
        public event genericEventHandler<string> workspaceHandleSyncProblemsClicked;
        public event genericEventHandler<string> workspaceHandleQuotaExceededClicked;
        public event genericEventHandler<string> workspaceSyncNowClicked;
        public event genericEventHandler<string> workspaceConnectClicked;
        public event genericEventHandler<string> workspaceDisconnectClicked;
        public event genericEventHandler<string> workspaceShowActivityLogClicked;
        public event genericEventHandler<string> workspacePropertiesClicked;
        public event genericEventHandler<string> workspaceManageExternalClientAccessClicked;
        /// <summary>
        /// Carries the pattern, the active flag and the vault name in that order. Here the vault
        /// name comes last, unlike the import events where it comes first.
        /// </summary>
        public event genericEventHandler<string,bool,string> workspaceToggleIgnoreClicked;
        /// <summary>
        /// Carries the single string that the form's purchase event supplies, forwarded unchanged
        /// by the handler further down.
        /// </summary>
        public event genericEventHandler<string> accountPurchaseClicked;
        /// <summary>
        /// The only form event here with a bool payload. It is the counterpart of
        /// SetShowUnimportedVaults, which pushes the same kind of flag from this class into the
        /// form.
        /// </summary>
        public event genericEventHandler<bool> showHideUnimportedVaultsClicked;


        /// <summary>
        /// Subscribes one private handler to each form event wired below, once per instance. If two
        /// invokers were built around one form, each would attach its own handlers, and one click
        /// would raise the public event on both invokers.
        /// </summary>
        public DashboardInvoker(IDashboard pGuiInterface)
            : base(pGuiInterface)
        {
            // The show/hide toggle is wired first and in the closed handler is also detached
            // first. The two lists follow roughly the same order, which makes it easier to check
            // that they match.
            _objGuiInterface.showHideUnimportedVaultsClicked += _objGuiInterface_showHideUnimportedVaultsClicked;

            _objGuiInterface.workspaceOpenClicked += _objGuiInterface_workspaceOpenClicked;
            _objGuiInterface.workspaceRetryClicked += _objGuiInterface_workspaceRetryClicked;
            _objGuiInterface.workspaceGetHelpClicked += _objGuiInterface_workspaceGetHelpClicked;
            _objGuiInterface.workspaceOpenWebInterfaceClicked += _objGuiInterface_workspaceOpenWebInterfaceClicked;
            _objGuiInterface.workspaceInviteGuestsClicked += _objGuiInterface_workspaceInviteGuestsClicked;
            _objGuiInterface.workspaceImportAsSyncedVaultClicked += _objGuiInterface_workspaceImportAsSyncedVaultClicked;
            _objGuiInterface.workspaceImportAsSyncedFolderClicked += _objGuiInterface_workspaceImportAsSyncedFolderClicked;
            _objGuiInterface.workspaceMainImportClicked += _objGuiInterface_workspaceMainImportClicked;
            _objGuiInterface.workspaceImportAsWebDriveClicked += _objGuiInterface_workspaceImportAsWebDriveClicked;
            _objGuiInterface.workspaceUsersAndPermissionsClicked += _objGuiInterface_workspaceUsersAndPermissionsClicked;
            _objGuiInterface.workspaceRemoveClicked += _objGuiInterface_workspaceRemoveClicked;
            _objGuiInterface.workspaceSuspendClicked += _objGuiInterface_workspaceSuspendClicked;
            // The form's manage-ignores event is wired to the handler named IgnoreFiles. That
            // handler raises workspaceManageIgnoresClicked, so the names differ but the event is
            // the same.
            _objGuiInterface.workspaceManageIgnoresClicked += _objGuiInterface_workspaceIgnoreFilesClicked;
            _objGuiInterface.workspaceHandleSyncProblemsClicked += _objGuiInterface_workspaceHandleSyncProblemsClicked;
            // The quota-exceeded click of the form has its own handler, which raises
            // workspaceHandleQuotaExceededClicked with the same string argument.
            _objGuiInterface.workspaceHandleQuotaExceededClicked += _objGuiInterface_workspaceHandleQuotaExceededClicked;
            // The remaining workspace actions follow the same pattern: each form event gets a
            // private handler with the matching name.
            _objGuiInterface.workspaceSyncNowClicked += _objGuiInterface_workspaceSyncNowClicked;
            _objGuiInterface.workspaceConnectClicked += _objGuiInterface_workspaceConnectClicked;
            _objGuiInterface.workspaceDisconnectClicked += _objGuiInterface_workspaceDisconnectClicked;
            _objGuiInterface.workspaceShowActivityLogClicked += _objGuiInterface_workspaceShowActivityLogClicked;
            _objGuiInterface.workspacePropertiesClicked += _objGuiInterface_workspacePropertiesClicked;
            // The toggle-ignore event has three parameters, so its handler signature must match
            // the form event's delegate exactly for this += to compile.
            _objGuiInterface.workspaceToggleIgnoreClicked += _objGuiInterface_workspaceToggleIgnoreClicked;
            _objGuiInterface.workspaceManageExternalClientAccessClicked += _objGuiInterface_workspaceManageExternalClientAccessClicked;
            _objGuiInterface.accountPurchaseClicked += _objGuiInterface_accountPurchaseClicked;

            // Subscribing to closed lets the form tell this invoker when to drop its
            // subscriptions. As long as they stay attached, the form's event delegates keep
            // references to this invoker.
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Runs when the form raises closed and detaches subscriptions that the constructor made.
        /// It removes its own closed subscription last, so a second closed raise from the same form
        /// no longer reaches it. There is no switcher here: it runs on whatever thread raises
        /// closed, because it only changes subscriptions and never touches the form's UI. The
        /// sender parameter is not used.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.showHideUnimportedVaultsClicked -= _objGuiInterface_showHideUnimportedVaultsClicked;

            _objGuiInterface.workspaceGetHelpClicked -= _objGuiInterface_workspaceGetHelpClicked;
            _objGuiInterface.workspaceRetryClicked -= _objGuiInterface_workspaceRetryClicked;
            _objGuiInterface.workspaceOpenClicked -= _objGuiInterface_workspaceOpenClicked;
            _objGuiInterface.workspaceOpenWebInterfaceClicked -= _objGuiInterface_workspaceOpenWebInterfaceClicked;
            _objGuiInterface.workspaceMainImportClicked -= _objGuiInterface_workspaceMainImportClicked;
            _objGuiInterface.workspaceInviteGuestsClicked -= _objGuiInterface_workspaceInviteGuestsClicked;
            _objGuiInterface.workspaceImportAsSyncedVaultClicked -= _objGuiInterface_workspaceImportAsSyncedVaultClicked;
            _objGuiInterface.workspaceImportAsSyncedFolderClicked -= _objGuiInterface_workspaceImportAsSyncedFolderClicked;
            _objGuiInterface.workspaceImportAsWebDriveClicked -= _objGuiInterface_workspaceImportAsWebDriveClicked;
            _objGuiInterface.workspaceUsersAndPermissionsClicked -= _objGuiInterface_workspaceUsersAndPermissionsClicked;
            _objGuiInterface.workspaceRemoveClicked -= _objGuiInterface_workspaceRemoveClicked;
            _objGuiInterface.workspaceSuspendClicked -= _objGuiInterface_workspaceSuspendClicked;
            // A -= must name the same method that was used for +=. Naming a different handler
            // would quietly leave the original subscription attached, and C# reports no error for
            // that.
            _objGuiInterface.workspaceManageIgnoresClicked -= _objGuiInterface_workspaceIgnoreFilesClicked;
            _objGuiInterface.workspaceSyncNowClicked -= _objGuiInterface_workspaceSyncNowClicked;
            _objGuiInterface.workspaceConnectClicked -= _objGuiInterface_workspaceConnectClicked;
            _objGuiInterface.workspaceDisconnectClicked -= _objGuiInterface_workspaceDisconnectClicked;
            _objGuiInterface.workspaceShowActivityLogClicked -= _objGuiInterface_workspaceShowActivityLogClicked;
            _objGuiInterface.workspacePropertiesClicked -= _objGuiInterface_workspacePropertiesClicked;

            // The three-argument toggle handler is detached after the single-string handlers,
            // mirroring the constructor where it was attached late in the list.
            _objGuiInterface.workspaceToggleIgnoreClicked -= _objGuiInterface_workspaceToggleIgnoreClicked;
            _objGuiInterface.workspaceManageExternalClientAccessClicked -= _objGuiInterface_workspaceManageExternalClientAccessClicked;
            _objGuiInterface.accountPurchaseClicked -= _objGuiInterface_accountPurchaseClicked;
            // Detaching this handler from the closed event is the last step. Once it is done,
            // nothing on the form refers to this method any more.
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }



        /// <summary>
        /// Raises the form's show/hide toggle on the target of MainSwitcher. A new switcher is
        /// built on each call. When SwitchRequired is true, the same method and value are handed to
        /// runAsync and this call returns without raising anything; the raise is left to the
        /// re-entered call, which must find SwitchRequired false or it would hand itself off again.
        /// </summary>
        void _objGuiInterface_showHideUnimportedVaultsClicked(bool pValue)
        {
            // The switcher's type arguments list this method's parameter types in order, here a
            // single bool. Every switcher in this class follows that rule, which lets the method
            // itself be passed back to runAsync.
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_showHideUnimportedVaultsClicked, pValue);
                return;
            }
            // With no subscriber the event field is null, and the click is dropped silently. The
            // null test stops the raise from throwing a NullReferenceException.
            if (showHideUnimportedVaultsClicked != null)
                showHideUnimportedVaultsClicked(pValue);
        }

        /// <summary>
        /// Forwards an open request for one vault. The name is passed on without any check for null
        /// or empty, so whatever string the form supplies reaches the subscribers.
        /// </summary>
        void _objGuiInterface_workspaceOpenClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceOpenClicked, vaultName);
                return;
            }
            // This is reached only on the direct path. On the handed-off path the raise happens
            // later, inside the re-entered call.
            if (workspaceOpenClicked != null)
                workspaceOpenClicked(vaultName);
        }

        /// <summary>
        /// Same pattern as the open handler, but for the retry action. Each click goes through one
        /// switcher check and raises the retry event at most once.
        /// </summary>
        void _objGuiInterface_workspaceRetryClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceRetryClicked, vaultName);
                return;
            }
            if (workspaceRetryClicked != null)
                workspaceRetryClicked(vaultName);
        }


        /// <summary>
        /// Forwards the get-help click for one vault through the MainSwitcher check to
        /// workspaceGetHelpClicked.
        /// </summary>
        void _objGuiInterface_workspaceGetHelpClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceGetHelpClicked, vaultName);
                return;
            }
            if (workspaceGetHelpClicked != null)
                workspaceGetHelpClicked(vaultName);
        }

        /// <summary>
        /// Forwards the web-interface request for one vault. Subscribers receive the name exactly
        /// as the form passed it.
        /// </summary>
        void _objGuiInterface_workspaceOpenWebInterfaceClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceOpenWebInterfaceClicked, vaultName);
                return;
            }
            if (workspaceOpenWebInterfaceClicked != null)
                workspaceOpenWebInterfaceClicked(vaultName);
        }

        /// <summary>
        /// Forwards the properties click. The handler is attached in the constructor after the
        /// activity-log handler, but that order has no effect on when each one runs.
        /// </summary>
        void _objGuiInterface_workspacePropertiesClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspacePropertiesClicked, vaultName);
                return;
            }
            if (workspacePropertiesClicked != null)
                workspacePropertiesClicked(vaultName);
        }

        /// <summary>
        /// Forwards the external-client-access click. This handler and the properties handler are
        /// both detached in the closed handler.
        /// </summary>
        void _objGuiInterface_workspaceManageExternalClientAccessClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceManageExternalClientAccessClicked, vaultName);
                return;
            }
            if (workspaceManageExternalClientAccessClicked != null)
                workspaceManageExternalClientAccessClicked(vaultName);
        }

        /// <summary>
        /// Forwards the activity-log request for one vault through the same switch-or-raise steps.
        /// </summary>
        void _objGuiInterface_workspaceShowActivityLogClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceShowActivityLogClicked, vaultName);
                return;
            }
            if (workspaceShowActivityLogClicked != null)
                workspaceShowActivityLogClicked(vaultName);
        }

        /// <summary>
        /// Forwards the disconnect click. Whether and when disconnecting happens is up to the
        /// subscribers of workspaceDisconnectClicked.
        /// </summary>
        void _objGuiInterface_workspaceDisconnectClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceDisconnectClicked, vaultName);
                return;
            }
            if (workspaceDisconnectClicked != null)
                workspaceDisconnectClicked(vaultName);
        }

        /// <summary>
        /// Forwards the connect click. It mirrors the disconnect handler above, with the same
        /// single vault-name argument.
        /// </summary>
        void _objGuiInterface_workspaceConnectClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceConnectClicked, vaultName);
                return;
            }
            if (workspaceConnectClicked != null)
                workspaceConnectClicked(vaultName);
        }

        /// <summary>
        /// Forwards the sync-now click. If the form fires it repeatedly, each click is handed off
        /// or raised separately, because nothing here suppresses duplicates.
        /// </summary>
        void _objGuiInterface_workspaceSyncNowClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceSyncNowClicked, vaultName);
                return;
            }
            if (workspaceSyncNowClicked != null)
                workspaceSyncNowClicked(vaultName);
        }

        /// <summary>
        /// Handles the sync-problems form event. The quota-exceeded form event has its own handler
        /// below.
        /// </summary>
        void _objGuiInterface_workspaceHandleSyncProblemsClicked(string pLabel)
        {
            // The argument is called pLabel here rather than vaultName, but it is passed through
            // untouched, just as the vault-name handlers pass theirs.
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceHandleSyncProblemsClicked, pLabel);
                return;
            }
            if (workspaceHandleSyncProblemsClicked != null)
                workspaceHandleSyncProblemsClicked(pLabel);
        }

        /// <summary>
        /// Declared private explicitly, unlike the handlers around it, which are private by C#'s
        /// default. Their access is therefore the same.
        /// </summary>
        private void _objGuiInterface_workspaceHandleQuotaExceededClicked(string pLabel)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceHandleQuotaExceededClicked, pLabel);
                return;
            }
            if (workspaceHandleQuotaExceededClicked != null)
                workspaceHandleQuotaExceededClicked(pLabel);
        }

        /// <summary>
        /// Raises workspaceManageIgnoresClicked even though the method name speaks of ignore files.
        /// The constructor and the closed handler both refer to this method by name, so renaming it
        /// means changing both places.
        /// </summary>
        void _objGuiInterface_workspaceIgnoreFilesClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceIgnoreFilesClicked, vaultName);
                return;
            }
            if (workspaceManageIgnoresClicked != null)
                workspaceManageIgnoresClicked(vaultName);
        }

        /// <summary>
        /// Forwards the remove click. Removal itself is done by subscribers, which later call
        /// RemoveWorkspaces on this class to update the form.
        /// </summary>
        void _objGuiInterface_workspaceRemoveClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceRemoveClicked, vaultName);
                return;
            }
            if (workspaceRemoveClicked != null)
                workspaceRemoveClicked(vaultName);
        }

        /// <summary>
        /// Forwards the suspend click for one vault through MainSwitcher.
        /// </summary>
        void _objGuiInterface_workspaceSuspendClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceSuspendClicked, vaultName);
                return;
            }
            if (workspaceSuspendClicked != null)
                workspaceSuspendClicked(vaultName);
        }

        /// <summary>
        /// Forwards the invite-guests click. The string passes through without any check.
        /// </summary>
        void _objGuiInterface_workspaceInviteGuestsClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceInviteGuestsClicked, vaultName);
                return;
            }
            if (workspaceInviteGuestsClicked != null)
                workspaceInviteGuestsClicked(vaultName);
        }

        /// <summary>
        /// Uses a two-argument switcher so that the name and the label travel together in one
        /// handed-off call and stay paired. For example, a call with ("v1", "Docs") raises the
        /// event with "v1" and then "Docs".
        /// </summary>
        void _objGuiInterface_workspaceImportAsSyncedVaultClicked(string vaultName, string vaultLabel)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceImportAsSyncedVaultClicked, vaultName, vaultLabel);
                return;
            }
            if (workspaceImportAsSyncedVaultClicked != null)
                workspaceImportAsSyncedVaultClicked(vaultName, vaultLabel);
        }

        /// <summary>
        /// Works like the synced-vault import handler, but raises the web-drive import event with
        /// the same name and label pair.
        /// </summary>
        void _objGuiInterface_workspaceImportAsWebDriveClicked(string vaultName, string vaultLabel)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceImportAsWebDriveClicked, vaultName, vaultLabel);
                return;
            }
            if (workspaceImportAsWebDriveClicked != null)
                workspaceImportAsWebDriveClicked(vaultName, vaultLabel);
        }

        /// <summary>
        /// Forwards the users-and-permissions click for one vault.
        /// </summary>
        void _objGuiInterface_workspaceUsersAndPermissionsClicked(string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceUsersAndPermissionsClicked, vaultName);
                return;
            }
            if (workspaceUsersAndPermissionsClicked != null)
                workspaceUsersAndPermissionsClicked(vaultName);
        }

        /// <summary>
        /// Handles the synced-folder import, with the same two-string hand-off and order as the
        /// other import handlers.
        /// </summary>
        void _objGuiInterface_workspaceImportAsSyncedFolderClicked(string vaultName, string vaultLabel)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceImportAsSyncedFolderClicked, vaultName, vaultLabel);
                return;
            }
            if (workspaceImportAsSyncedFolderClicked != null)
                workspaceImportAsSyncedFolderClicked(vaultName, vaultLabel);
        }

        /// <summary>
        /// Handles the main import action. The constructor attaches it after the synced-folder
        /// handler, while the closed handler detaches it earlier.
        /// </summary>
        void _objGuiInterface_workspaceMainImportClicked(string vaultName, string vaultLabel)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceMainImportClicked, vaultName, vaultLabel);
                return;
            }
            if (workspaceMainImportClicked != null)
                workspaceMainImportClicked(vaultName, vaultLabel);
        }

        /// <summary>
        /// The argument order is pattern, active flag, vault name. Subscribers must read the third
        /// argument to get the vault, unlike in the import events.
        /// </summary>
        void _objGuiInterface_workspaceToggleIgnoreClicked(string pPattern, bool pActive, string vaultName)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool, string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_workspaceToggleIgnoreClicked, pPattern, pActive, vaultName);
                return;
            }

            if (workspaceToggleIgnoreClicked != null)
                workspaceToggleIgnoreClicked(pPattern, pActive, vaultName);
        }

        /// <summary>
        /// Forwards the purchase click for one account. It is the last form-to-consumer handler;
        /// the methods after it carry calls in the other direction.
        /// </summary>
        void _objGuiInterface_accountPurchaseClicked(string pEmail)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_accountPurchaseClicked, pEmail);
                return;
            }
            if (accountPurchaseClicked != null)
                accountPurchaseClicked(pEmail);
        }



        /// <summary>
        /// This function adds an account to the listview. The default state after creation is
        /// ok. State messages can be changed via the SetAccountLogonStatus function.
        /// </summary>
        /// <param name="pEmail">The username of the account to be added.</param>
        public void AddAccount(string pEmail, GUILogonState pLogonStatus, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            // Calls from the consumer side use GuiSwitcher instead of MainSwitcher, so the form is
            // only touched after that check. When a hand-off happens, this call returns without
            // having called the form, so a caller cannot assume the account is already listed when
            // AddAccount returns.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, GUILogonState, bool, DateTime, int, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(AddAccount, pEmail, pLogonStatus, pTrialEnabled, pTrialExpiryDate, pTrialDaysRemaining, pShowPurchaseLink);
                return;
            }
            // All six values reach the form unchanged. The trial fields are not checked against
            // each other here: for example, pTrialEnabled false together with pTrialDaysRemaining
            // 5 is forwarded exactly as given.
            _objGuiInterface.AddAccount(pEmail, pLogonStatus, pTrialEnabled, pTrialExpiryDate, pTrialDaysRemaining, pShowPurchaseLink);
        }


        /// <summary>
        /// This function removes the specified account from the listview.
        /// </summary>
        /// <param name="pEmail">The user that should be removed.</param>
        public void RemoveAccount(string pEmail)
        {
            // Hands off or calls the form directly, using the same GuiSwitcher steps as
            // AddAccount, so removals and additions made from one thread go through the same
            // switch check.
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(RemoveAccount, pEmail);
                return;
            }
            _objGuiInterface.RemoveAccount(pEmail);
        }


        /// <summary>
        /// This function adds a workspace to the dashboard.
        /// </summary>
        /// <param name="pEmail">Specifies which account the workspace should be added to.</param>
        /// <param name="pLabel">Specifies the name of the workspace.</param>
        /// <param name="pDriveLetter">The driveletter of the workspace if it is already imported as a virtual drive (null else).</param>
        public void AddWorkspace(string pEmail, string pLabel, string vaultName, string pDriveLetter, GUIImportType pImportType, GUISyncState pSyncState, DateTime pUpdateDStamp, byte pProgress, TimeSpan pTimeLeft, GUIWorkspaceInitializeState pInitializeState, bool pInvitesAllowed, bool pManageExternalClientAccess, bool pRenameAllowed, bool pAllowSuspend, bool pHasSyncProblems)
        {
            // The fifteen type arguments match the fifteen parameters in order. Adding a parameter
            // means changing the type list, the runAsync call and the direct call together, or the
            // code stops compiling.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string, string, string, GUIImportType, GUISyncState, DateTime, byte, TimeSpan, GUIWorkspaceInitializeState, bool, bool, bool, bool, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(AddWorkspace, pEmail, pLabel, vaultName, pDriveLetter, pImportType, pSyncState, pUpdateDStamp, pProgress, pTimeLeft, pInitializeState, pInvitesAllowed, pManageExternalClientAccess, pRenameAllowed, pAllowSuspend, pHasSyncProblems);
                return;
            }
            _objGuiInterface.AddWorkspace(pEmail, pLabel, vaultName, pDriveLetter, pImportType, pSyncState, pUpdateDStamp, pProgress, pTimeLeft, pInitializeState, pInvitesAllowed, pManageExternalClientAccess, pRenameAllowed, pAllowSuspend, pHasSyncProblems);
        }

        /// <summary>
        /// This function is used to set the theme of that GUI
        /// </summary>
        public void SetTheme(string pHeaderColor, string pLinkColor, byte[] pHeaderImageData)
        {
            // The header and link colours are strings and the image is raw bytes. All three are
            // forwarded without parsing or validation.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string, byte[]>(GuiSwitcher);
            if(switcher.SwitchRequired)
            {
                switcher.runAsync(SetTheme, pHeaderColor, pLinkColor, pHeaderImageData);
                return;
            }
            _objGuiInterface.SetTheme(pHeaderColor, pLinkColor, pHeaderImageData);
        }



        /// <summary>
        /// This function removes the specified workspaces from the dashboard.
        /// </summary>
        /// <param name="pVaultNames">The names of the workspaces that should be removed.</param>
        public void RemoveWorkspaces(List<string> pVaultNames)
        {
            // Takes the whole list in one call, so removing several vaults needs one hand-off
            // instead of one per name. The list is passed as it is, including when it is empty or
            // null.
            var switcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(RemoveWorkspaces, pVaultNames);
                return;
            }
            _objGuiInterface.RemoveWorkspaces(pVaultNames);
        }


        /// <summary>
        /// Parameter order is vault name first and account second. This is the reverse of
        /// AddWorkspace, which starts with the account.
        /// </summary>
        public void SetWorkspaceOwner(string pVaultName, string pEmail)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceOwner, pVaultName, pEmail);
                return;
            }
            _objGuiInterface.SetWorkspaceOwner(pVaultName, pEmail);
        }

        /// <summary>
        /// This function sets the synchronization progress of a workspace. The
        /// state must be running (otherwise the percentage will not be displayed).
        /// </summary>
        public void SetWorkspaceSyncProgress(string pVaultName, byte pProgress)
        {
            // pProgress is a byte, so it can hold values from 0 to 255. Nothing here limits it to
            // a percentage range.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, byte>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceSyncProgress, pVaultName, pProgress);
                return;
            }
            _objGuiInterface.SetWorkspaceSyncProgress(pVaultName, pProgress);
        }

        /// <summary>
        /// Forwards the identifier string unchanged through the GuiSwitcher check.
        /// </summary>
        public void SetTheftGuardId(string pId)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetTheftGuardId, pId);
                return;
            }
            _objGuiInterface.SetTheftGuardId(pId);
        }

        /// <summary>
        /// Forwards a single bool flag to the form, using the same switch-or-call steps as the
        /// other setters.
        /// </summary>
        public void SetFileserverRemovalEnabled(bool pEnabled)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetFileserverRemovalEnabled, pEnabled);
                return;
            }
            _objGuiInterface.SetFileserverRemovalEnabled(pEnabled);
        }

        /// <summary>
        /// Changes the drive letter shown for an existing vault. The vault name passes through as
        /// given.
        /// </summary>
        public void SetWorkspaceDriveLetter(string pVaultName, string pDriveLetter)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceDriveLetter, pVaultName, pDriveLetter);
                return;
            }
            _objGuiInterface.SetWorkspaceDriveLetter(pVaultName, pDriveLetter);
        }

        /// <summary>
        /// This function sets the workspace state. Running adds synchornization
        /// progress to the workpsace, others hide.
        /// </summary>
        public void SetWorkspaceSyncStatus(string pVaultName, GUISyncState pSyncState)
        {
            // Uses the same two-argument pattern as the other per-vault setters: vault name first,
            // then the new value.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, GUISyncState>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceSyncStatus, pVaultName, pSyncState);
                return;
            }
            _objGuiInterface.SetWorkspaceSyncStatus(pVaultName, pSyncState);
        }

        /// <summary>
        /// Set the synchronization type (webdrive, cache only, sync).
        /// </summary>
        public void SetWorkspaceImportType(string pVaultName, GUIImportType pImportType)
        {
            // The import type is forwarded unchanged. No check is made that it fits the
            // workspace's current state.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, GUIImportType>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceImportType, pVaultName, pImportType);
                return;
            }
            _objGuiInterface.SetWorkspaceImportType(pVaultName, pImportType);
        }

        /// <summary>
        /// Enable the UI element for showing sync problems for a vault.
        /// </summary>
        public void SetWorkspaceHasSyncProblems(string pVaultName, bool pHasSyncProblems)
        {
            // Passing false forwards the flag that clears the indication. Nothing in this class
            // keeps its own copy of the state.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceHasSyncProblems, pVaultName, pHasSyncProblems);
                return;
            }
            _objGuiInterface.SetWorkspaceHasSyncProblems(pVaultName, pHasSyncProblems);
        }

        /// <summary>
        /// The first parameter is called pName here rather than pVaultName, but it fills the same
        /// position as in the sync-problems setter above.
        /// </summary>
        public void SetWorkspaceHasQuotaExceeded(string pName, bool pHasQuotaExceeded)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceHasQuotaExceeded, pName, pHasQuotaExceeded);
                return;
            }
            _objGuiInterface.SetWorkspaceHasQuotaExceeded(pName, pHasQuotaExceeded);
        }

        /// <summary>
        /// This function is used to set the UpdateDStamp of the last update.
        /// </summary>
        public void SetWorkspaceLastUpdateDStamp(string pVaultName, DateTime pLastUpdateDStamp)
        {
            // The DateTime is passed as given, with no conversion between time zones and no
            // rounding.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, DateTime>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceLastUpdateDStamp, pVaultName, pLastUpdateDStamp);
                return;
            }
            _objGuiInterface.SetWorkspaceLastUpdateDStamp(pVaultName, pLastUpdateDStamp);
        }

        /// <summary>
        /// This function sets the initialize status of a workspace. Running adds 
        /// execution type and duration (y,s).
        /// </summary>
        public void SetWorkspaceInitializeStatus(string pVaultName, GUIWorkspaceInitializeState pInitializeState)
        {
            // The initialize state goes into a switcher whose second type argument is
            // GUIWorkspaceInitializeState, following the rule that type arguments mirror the
            // parameters.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, GUIWorkspaceInitializeState>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceInitializeStatus, pVaultName, pInitializeState);
                return;
            }
            _objGuiInterface.SetWorkspaceInitializeStatus(pVaultName, pInitializeState);
        }

        /// <summary>
        /// This function is used to set the computern description in the connect to
        /// workspace view.
        /// </summary>
        public void SetComputerDescription(string pDescription)
        {
            // Forwards one description string that is not tied to any vault or account.
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetComputerDescription, pDescription);
                return;
            }
            _objGuiInterface.SetComputerDescription(pDescription);
        }

        /// <summary>
        /// This function sets the time left in synchronization.
        /// </summary>
        public void SetWorkspaceTimeLeft(string pVaultName, TimeSpan pTimeLeft)
        {
            // The TimeSpan is forwarded as is. A zero or negative span is not rejected here.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, TimeSpan>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceTimeLeft, pVaultName, pTimeLeft);
                return;
            }
            _objGuiInterface.SetWorkspaceTimeLeft(pVaultName, pTimeLeft);
        }


        /// <summary>
        /// Updates the logon state of an account already added with AddAccount. The account string
        /// is forwarded unchanged.
        /// </summary>
        public void SetAccountLogonStatus(string pEmail, GUILogonState pLogonStatus)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, GUILogonState>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetAccountLogonStatus, pEmail, pLogonStatus);
                return;
            }
            _objGuiInterface.SetAccountLogonStatus(pEmail, pLogonStatus);
        }


        /// <summary>
        /// Sets both permission flags in one call, so one hand-off carries the pair. It does not
        /// include the suspend or external-access flags that AddWorkspace accepts.
        /// </summary>
        public void SetWorkspaceAccess(string pVaultName, bool pInvitesAllowed, bool pRenameAllowed)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceAccess, pVaultName, pInvitesAllowed, pRenameAllowed);
                return;
            }
            _objGuiInterface.SetWorkspaceAccess(pVaultName, pInvitesAllowed, pRenameAllowed);
        }

        /// <summary>
        /// This function adds an exclude pattern to the ignore browser.
        /// </summary>
        /// <param name="pIgnore">The pattern to be added.</param>
        /// <param name="pActive">Whether or not the pattern is active.</param>
        public void AddIgnoreFile(string pIgnore, bool pActive, string pVaultName)
        {
            // Pattern, active flag and vault name are passed in the same order that the
            // toggle-ignore event uses when it reports changes back.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(AddIgnoreFile, pIgnore, pActive, pVaultName);
                return;
            }
            _objGuiInterface.AddIgnoreFile(pIgnore, pActive, pVaultName);
        }

        /// <summary>
        /// This function removes the specified pattern from the workspace.
        /// </summary>
        /// <param name="pIgnore">The pattern to be removed.</param>
        public void RemoveIgnoreFile(string pIgnore, string pVaultName)
        {
            // Only the pattern and the vault are needed to remove an entry. No active flag is
            // passed.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(RemoveIgnoreFile, pIgnore, pVaultName);
                return;
            }
            _objGuiInterface.RemoveIgnoreFile(pIgnore, pVaultName);
        }

        /// <summary>
        /// This function sets the active state of an exclude pattern in the
        /// ignore browser.
        /// </summary>
        /// <param name="pIgnore">The pattern for which the state should be set.</param>
        /// <param name="pActive">Whether the pattern is active or not.</param>
        public void SetIgnoreActiveStatus(string pIgnore, bool pActive, string pVaultName)
        {
            // Shares the parameter order and three-argument switcher of AddIgnoreFile, but updates
            // the flag of an existing entry.
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetIgnoreActiveStatus, pIgnore, pActive, pVaultName);
                return;
            }
            _objGuiInterface.SetIgnoreActiveStatus(pIgnore, pActive, pVaultName);
        }


        /// <summary>
        /// Updates the trial fields that AddAccount first supplies, with the same types and order
        /// apart from the logon state that AddAccount also takes.
        /// </summary>
        public void SetTrialInfo(string pEmail, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, bool, DateTime, int, bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetTrialInfo, pEmail, pTrialEnabled, pTrialExpiryDate, pTrialDaysRemaining, pShowPurchaseLink);
                return;
            }
            _objGuiInterface.SetTrialInfo(pEmail, pTrialEnabled, pTrialExpiryDate, pTrialDaysRemaining, pShowPurchaseLink);
        }


        /// <summary>
        /// Pushes the show-unimported flag into the form. The form reports user changes to the same
        /// setting back through the showHideUnimportedVaultsClicked event.
        /// </summary>
        public void SetShowUnimportedVaults(bool pValue)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if(switcher.SwitchRequired)
            {
                switcher.runAsync(SetShowUnimportedVaults, pValue);
                return;
            }
            _objGuiInterface.SetShowUnimportedVaults(pValue);
        }

        /// <summary>
        /// Renames the displayed label of one vault. The vault name identifies which vault, and the
        /// new label is forwarded unchanged.
        /// </summary>
        public void SetWorkspaceLabel(string pVaultName, string pNewLabel)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetWorkspaceLabel, pVaultName, pNewLabel);
                return;
            }
            _objGuiInterface.SetWorkspaceLabel(pVaultName, pNewLabel);
        }

        /// <summary>
        /// Forwards one visibility flag. The spelling of the method and parameter names matches the
        /// form's member.
        /// </summary>
        public void SetImportRowVisable(bool pVisable)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetImportRowVisable, pVisable);
                return;
            }
            _objGuiInterface.SetImportRowVisable(pVisable);
        }

        /// <summary>
        /// Forwards one flag to the form through the usual GuiSwitcher check.
        /// </summary>
        public void SetAllowSpinnerAnimation(bool allowAnimation)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetAllowSpinnerAnimation, allowAnimation);
                return;
            }
            _objGuiInterface.SetAllowSpinnerAnimation(allowAnimation);
        }


        /// <summary>
        /// This property is write-only because only a setter is declared. A setter cannot be passed
        /// as a method group, so the hand-off wraps the assignment in a lambda that assigns this
        /// same property again and re-enters the setter through the switcher.
        /// </summary>
        public bool AllowImportAsWebDrive
        {
            set
            {
                var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if(switcher.SwitchRequired)
                {
                    // The lambda writes the value it receives back into this property. On that
                    // second pass SwitchRequired must be false, so that the direct branch below
                    // runs.
                    switcher.runAsync((bool v) => { AllowImportAsWebDrive = v; }, value);
                    return;
                }
                _objGuiInterface.AllowImportAsWebDrive = value;
            }
        }


        /// <summary>
        /// Another write-only property with the same lambda-based hand-off as
        /// AllowImportAsWebDrive.
        /// </summary>
        public bool AllowImportAsSynchronizedFolder
        {
            set
            {
                var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (switcher.SwitchRequired)
                {
                    switcher.runAsync((bool v) => { AllowImportAsSynchronizedFolder = v; }, value);
                    return;
                }
                _objGuiInterface.AllowImportAsSynchronizedFolder = value;
            }
        }

        /// <summary>
        /// Forwards one description string for the main import action. It is the method counterpart
        /// of the import flags set by the properties around it.
        /// </summary>
        public void SetMainImportDescription(string pDescription)
        {
            var switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(SetMainImportDescription, pDescription);
                return;
            }
            _objGuiInterface.SetMainImportDescription(pDescription);
        }

        /// <summary>
        /// A write-only flag with the same re-entering setter pattern as the other properties. The
        /// lambda's this qualifier is optional and does not change what it assigns.
        /// </summary>
        public bool AllowImporting
        {
            set
            {
                var switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (switcher.SwitchRequired)
                {
                    switcher.runAsync((bool v) => { this.AllowImporting = v; }, value);
                    return;
                }
                _objGuiInterface.AllowImporting = value;
            }
        }

        /// <summary>
        /// Reads WrappedInterface from the form directly on the caller's thread, with no switcher.
        /// This makes it the only member here that reads from the form instead of forwarding a
        /// change to it.
        /// </summary>
        public IForm WrappedInterface
        {
            get { return _objGuiInterface.WrappedInterface; }
        }
    }
}
