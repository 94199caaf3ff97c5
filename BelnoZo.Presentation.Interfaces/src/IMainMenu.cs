/*
 * Main-menu contract: most items are parameterless click events, two account items pass a string,
 * and the caller shapes the menu through boolean setters plus the logged-on account list.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces

{
    public interface IMainMenu : IForm
    {
        /// <summary>
        /// These fourteen clicks carry no arguments, so a handler learns nothing from the event
        /// beyond which one fired.
        /// </summary>
        event ClickEventHandler addAccountClicked;
        event ClickEventHandler exitClicked;
        event ClickEventHandler newFileserverClicked;
        event ClickEventHandler syncAllFileserversClicked;
        event ClickEventHandler connectAllFileserversClicked;
        event ClickEventHandler disconnectAllFileserversClicked;
        event ClickEventHandler dorneVioSupportClicked;
        event ClickEventHandler dorneVioHomePageClicked;
        event ClickEventHandler aboutDorneVioClicked;
        event ClickEventHandler optionsClicked;
        event ClickEventHandler serviceSetupClicked;
        event ClickEventHandler myDorneVioClicked;
        event ClickEventHandler theftGuardClicked;
        event ClickEventHandler logonLogoffClicked;

        event genericEventHandler<string> removeAccountClicked;
        event genericEventHandler<string> purchaseClicked;

        /// <summary>
        /// The hide, exit-only and workspace switches are write-only booleans; the view can't
        /// report them back through this contract.
        /// </summary>
        void SetHideAccountsInMenu(bool pValue);
        void SetHideAddAccount(bool pValue);
        void SetHideLogonLogOffAccount(bool pValue);
        void SetExitOnly(bool pValue);
        void SetWorkspacesInitialized(bool pInitialized);
        void SetWorkspaceActivationEnabled(bool pEnabled);
        void SetWorkspaceCreationEnabled(bool pEnabled);
        void SetWorkspacesDisconnected(bool pDisconnected);
        void SetWorkspacesConnected(bool pConnected);
        void SetWorkspacesSyncable(bool pSyncable);
        /// <summary>
        /// SetLoggedOnAccounts takes a list of account strings while SetHasAccounts takes only a
        /// bool, so the two are set separately.
        /// </summary>
        void SetLoggedOnAccounts(List<string> pAccounts);
        void SetHasAccounts(bool pHasAccounts);
    }
}
