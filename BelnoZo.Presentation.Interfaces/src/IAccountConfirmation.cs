/*
 * Account-confirmation view contract: raises resend, continue and help-link clicks, and takes an
 * int days-left count and whether resending is allowed.
 */
namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Interface for Account Confirmation form
    /// </summary>
    public interface IAccountConfirmation : IForm
    {
        event ClickEventHandler resendConfirmationClicked;
        event ClickEventHandler continueClicked;
        event ClickEventHandler helpLinkClicked;

        void SetDaysLeft(int pValue );
        void SetAllowResendConfirmation(bool pValue);
    }
}
