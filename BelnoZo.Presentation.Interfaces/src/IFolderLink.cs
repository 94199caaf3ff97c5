/*
 * Folder-link view contract: the caller prefills folder name, recipients, message and limits, and
 * reads them back through matching getters. Expiry, download count, password and allow-changes
 * each pair a checkbox with a value.
 */
namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// View contract for sending a link to a folder, like the prideria form plus the allow-changes
    /// option.
    /// </summary>
    public interface IFolderLink : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        void SetFolderName(string pValue);
        void SetTo(string pValue);
        string GetTo();
        void SetMessage(string pValue);
        string GetMessage();
        void SetNotifyMe(bool pValue);
        bool GetNotifyMe();
        void SetExpireChecked(bool pValue);
        bool GetExpireChecked();
        /// <summary>
        /// Only setters exist for the forced expiry, maximum days and write access, so these
        /// constrain the form but can't be read back.
        /// </summary>
        void SetForceFolderLinkExpiry(bool pValue);
        void SetNumberOfDaysAvailable(int pValue);
        int GetNumberOfDaysAvailable();
        void SetNumberOfDownloads(int pValue);
        int GetNumberOfDownloads();
        void SetMaxDownloadsChecked(bool pValue);
        bool GetMaxDownloadsChecked();
        void SetPasswordProtectChecked(bool pValue);
        bool GetPasswordProtectChecked();
        void SetPassword(string pValue);
        string GetPassword();
        void SetHasWriteAccess(bool pValue);
        void SetAllowChangesChecked(bool pValue);
        bool GetAllowChangesChecked();
        void SetMaxDaysAvailable(int pValue);
        /// <summary>
        /// Autocomplete entries can be removed one at a time by display name or all at once.
        /// </summary>
        void RemoveAutoCompleteEntry(string pDisplayName);
        void ClearAutoCompleteEntries();
       
    }
}
