/*
 * Guest-invite view contract: recipients and message go in and out as strings, SetDefaultMessage
 * takes a workspace label, account name and folder flag, and five permissions are set, read and
 * locked individually.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IInviteNewGuest : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        void SetFileserverLabel(string pValue);
        void SetTo(string pValue);
        string GetTo();
        void SetMessage(string pValue);
        string GetMessage();
        void SetDefaultMessage(string pWorkspaceLabel, string pAccountName,bool isFolder);
        void ClearAutoCompleteEntries();
        void setReadOnly(bool pValue);
        void setEmail2Folder(bool pValue);
        void setAllowInvite(bool pValue);
        void setAllowFolderLink(bool pValue);
        void setAllowWidget(bool pValue);
        /// <summary>
        /// Each of the five permissions has a setter, a getter and a setCanChange switch.
        /// </summary>
        bool getReadOnly();
        bool getEmail2Folder();
        bool getAllowInvite();
        bool getAllowFolderLink();
        bool getAllowWidget();
        void setCanChangeReadOnly(bool pValue);
        void setCanChangeEmail2Folder(bool pValue);
        void setCanChangeAllowInvite(bool pValue);
        void setCanChangeAllowFolderLink(bool pValue);
        void setCanChangeAllowWidget(bool pValue);

        /// <summary>
        /// Only three permissions can be hidden; read-only and folder-link have no hide setter.
        /// </summary>
        void setHideEmail2FolderSettings(bool pValue);
        void setHideAllowInviteSettings(bool pValue);
        void setHideAllowWidgetSettings(bool pValue);

        void SetFolderPath(string pPath);
    }
}
