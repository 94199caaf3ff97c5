/*
 * View contract built around a file name: the caller presets recipients, message, expiry, download
 * limit and password, then reads them back through matching getters; an access-type string
 * completes the form.
 */
namespace BelnoZo.Presentation.Interfaces

{
    public interface IPrideRia : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        void SetFileName(string pValue);
        void SetTo(string pValue);
        string GetTo();
        void SetMessage(string pValue);
        string GetMessage();
        void SetNotifyMe(bool pValue);
        bool GetNotifyMe();
        void SetExpireChecked(bool pValue);
        bool GetExpireChecked();
        /// <summary>
        /// SetForcePrideRiaExpiry and SetMaxDaysAvailable have no getters, so they only constrain
        /// the form.
        /// </summary>
        void SetForcePrideRiaExpiry(bool pValue);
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
        void SetMaxDaysAvailable(int pValue);
        void RemoveAutoCompleteEntry(string pDisplayName);

        /// <summary>
        /// Access type travels as a free string in both directions.
        /// </summary>
        void SetAccessType(string pAccessType);

        string GetAccessType();
       
    }
}
