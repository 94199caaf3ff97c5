/*
 * View contract for a dialog that edits per-user access flags for a fileserver, where the
 * presenter adds, updates and removes users and then reads them back after okClicked or
 * cancelClicked.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IAccessSettings : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;

        /// <summary>
        /// removeUser takes only the email, so the email identifies a user across these calls.
        /// </summary>
        void addUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings);
        void updateUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings);
        void removeUser(string pEmail);
        void setOpenEmail2Folder(bool pValue);

        /// <summary>
        /// The outer dictionary is keyed per user, and the inner one maps each access setting to
        /// its flag.
        /// </summary>
        Dictionary<string, Dictionary<string,bool>> getUsers();
        bool getOpenEmail2Folder();
        void setFileserverLabel(string pLabel);
        void setHideEmail2FolderSettings(bool pValue);
        void setHideAllowInviteSettings(bool pValue);
        void setHideAllowWidgetSettings(bool pValue);
    }
}
