/*
 * Window shown once an account's confirmation time has run out. It names the unconfirmed address,
 * lets the controller enable or disable resending the confirmation e-mail, and passes clicks on as
 * events.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Told when an account's confirmation time has run out (068 AccountExpiredController).
    /// </summary>
    public partial class AccountExpired : BaseWindow, IAccountExpired
    {
        public AccountExpired()
        {
            InitializeComponent();
        }

        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler resendConfirmationEmail;

        public void SetEmailAddress(string pValue)
        {
            // A null address joins as an empty string, leaving a double space in the sentence.
            lblExpired.Text = "The e-mail address " + pValue + " was not confirmed in time. Confirm it through the confirmation e-mail to use the account again.";
        }

        public void SetAllowResendConfirmation(bool pValue)
        {
            btnResendConfirmation.IsEnabled = pValue;
        }

        /// <summary>
        /// The resend button raises resendConfirmationEmail, whose name differs from the button's.
        /// </summary>
        private void btnResendConfirmation_Click(object sender, RoutedEventArgs e)
        {
            resendConfirmationEmail?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelClicked?.Invoke();
        }
    }
}
