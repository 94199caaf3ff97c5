/*
 * Status-icon contract: it extends IShowable rather than IForm, raises menu and click events, and
 * is updated with an icon state, quick-ignore lists, account emails and notifications.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IStatusIcon : IShowable
    {
        event ClickEventHandler doubleClicked;
        event ClickEventHandler openClicked;
        event ClickEventHandler exitClicked;
        event genericEventHandler load;

        event genericEventHandler<string> manageIgnoresClicked;
        event genericEventHandler<string, string, bool> ignoresClicked;
        event genericEventHandler<string> removeAccountClicked;

        event ClickEventHandler accountToLogOnLogOffClicked;
        event ClickEventHandler syncAllClicked;

        event ClickEventHandler optionClicked;


        void updateIcon(GUIStatusIconState pState);

        /// <summary>
        /// Nests a string-to-bool map under each string key; RemoveQuickIgnores drops entries by a
        /// workspace name.
        /// </summary>
        void AddQuickIgnores(Dictionary<string, Dictionary<string, bool>> pValue);
        void RemoveQuickIgnores(string workspaceName);
        void SetVersion(string pVersion);
        void SetHideLogonLogoff(bool pValue);
        void SetExitOnly(bool pValue);

        void SetHideSyncAll(bool directServerLinkOnly);

        void SetAccounts(List<string> accountEmails);

        /// <summary>
        /// Two overloads accept either notification kind, chosen by the argument's static type.
        /// </summary>
        void ShowNotification(ISpecificNotification notification);
        void ShowNotification(INotification notification);
    }
}
