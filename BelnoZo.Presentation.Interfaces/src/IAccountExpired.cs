namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Interface for Account Expired form
    /// </summary>
    public interface IAccountExpired : IForm
    {
        event ClickEventHandler cancelClicked;
        event ClickEventHandler resendConfirmationEmail;

        /// <summary>
        /// Address shown as the one the confirmation was sent to.
        /// </summary>
        void SetEmailAddress(string pValue);
        void SetAllowResendConfirmation(bool pValue);
    }
}
