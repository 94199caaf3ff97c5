
/*
 * Declares a form contract: the implementer returns the entered username, password and email
 * address, raises continue, cancel, retry and search-account click events, and displays account,
 * validation and connection states that callers set.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IAddDomainAccountWizard : IForm
    {
        event ClickEventHandler continueClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler retryClicked;
        event ClickEventHandler searchAccountClicked;

        void SetAllowResendConfirmationMail(bool pValue);

        string GetEmailAddress();

        string GetUsername();

        string GetPassword();

        /// <summary>
        /// The interface sets no required order between these setters, the getters and the events.
        /// </summary>
        void SetUsername(string pValue);

        void SetPassword(string pValue);

        void SetEmailAddress(string pValue);

        void SetAccountStatus(GUIAccountStatus pValue);

        void SetValidationStatus(GUIValidationStatus pValue);

        void SetConnected(bool pValue);

        void SetUseComputerCredentials(bool pValue);

        void Reset();

    }
}
