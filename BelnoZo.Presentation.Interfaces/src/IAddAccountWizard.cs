/*
 * Add-account wizard view contract: it raises button clicks and an emailChanged event carrying a
 * string, while the caller reads entered values through Get methods and pushes state back with
 * SetAccountStatus and SetValidationStatus. Reset and ShowSamlUsername act on the form as a whole.
 */
namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Interface for Add Account Wizard form
    /// </summary>
    public interface IAddAccountWizard : IForm
    {
        event ClickEventHandler continueClicked;
        event ClickEventHandler nextClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler retryClicked;
        event ClickEventHandler resendConfirmationMailClicked;
        event ClickEventHandler termsOfServiceClicked;
        event genericEventHandler<string> emailChanged;

        void SetAllowResendConfirmationMail(bool pValue);

        /// <summary>
        /// Each Get has a matching Set below except GetTwoFactorCode and GetUsername, which the
        /// caller can only read.
        /// </summary>
        string GetEmailAddress();
        string GetConfirmedPassword();
        string GetCreatePassword();
        string GetPassword();
        string GetFirstName();
        string GetLastName();
        string GetTwoFactorCode();

        void SetEmailAddress(string pValue);
        void SetConfirmedPassword(string pValue);
        void SetCreatePassword(string pValue);
        void SetPassword(string pValue);
        void SetFirstName(string pValue);
        void SetLastName(string pValue);
        void SetAccountStatus(GUIAccountStatus pValue);
        void SetTwoFactorAuth(bool usesTwoFactorAuth);


        void SetValidationStatus(GUIValidationStatus pValue);
        void Reset();
        void ShowSamlUsername(bool visable);
        string GetUsername();
    }
}
