/*
 * Window that tells the user how many days the account can still be used before its e-mail address
 * must be confirmed, and lets the controller turn the resend button on or off. Each button or link
 * click is passed on as a parameterless event for the controller to handle.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Reminds that the account's e-mail address is not confirmed yet (068 AccountConfirmationController).
    /// </summary>
    public partial class AccountConfirmation : BaseWindow, IAccountConfirmation
    {
        public AccountConfirmation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click handler below raises its event with ?.Invoke, so a click while nothing is
        /// subscribed does nothing.
        /// </summary>
        public event ClickEventHandler resendConfirmationClicked;
        public event ClickEventHandler continueClicked;
        public event ClickEventHandler helpLinkClicked;

        public void SetDaysLeft(int pValue)
        {
            // SetDaysLeft(3) shows "…can be used for 3 more days without it."; zero or negative
            // values are put into the text unchanged.
            lblDaysLeft.Text = "Please confirm your e-mail address: the account can be used for " + pValue + " more days without it.";
        }

        public void SetAllowResendConfirmation(bool pValue)
        {
            // A disabled button raises no Click, so resendConfirmationClicked cannot fire while
            // this is false.
            btnResendConfirmation.IsEnabled = pValue;
        }

        private void btnResendConfirmation_Click(object sender, RoutedEventArgs e)
        {
            resendConfirmationClicked?.Invoke();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            continueClicked?.Invoke();
        }

        private void lnkHelp_Click(object sender, RoutedEventArgs e)
        {
            helpLinkClicked?.Invoke();
        }
    }
}
