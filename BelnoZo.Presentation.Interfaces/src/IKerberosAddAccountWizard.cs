/*
 * Add-account wizard page contract for Kerberos sign-in, with events for continuing, the retries
 * and resending confirmation or invitation mail, and with emailChanged passing the new address.
 * The presenter pushes the account status, validation result and connection state, and it enables
 * the resend actions through the SetAllowResend setters.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IKerberosAddAccountWizard : IForm
    {
        event ClickEventHandler continueClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler retryClicked;
        event ClickEventHandler retryAccountSearchClicked;
        event ClickEventHandler resendConfirmationMailClicked;
        event ClickEventHandler resendInvitationClicked;
        event genericEventHandler<string> emailChanged;

        void SetAllowResendInvitationMail(bool pValue);
        void SetAllowResendConfirmationMail(bool pValue);
        string GetEmailAddress();
        string GetFirstName();
        string GetLastName();
        void SetUsername(string pValue);
        void SetEmailAddress(string pValue);
        void SetFirstName(string pValue);
        void SetLastName(string pValue);
        void SetAccountStatus(GUIAccountStatus pValue);
        void SetValidationStatus(GUIValidationStatus pValue);
        void SetConnected(bool pValue);
        void Reset();
    }
}
