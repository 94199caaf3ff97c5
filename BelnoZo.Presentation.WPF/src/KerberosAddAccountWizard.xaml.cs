/*
 * Drives the domain-account wizard step mostly through one AddAccountWizardViewModel. It is set as
 * DataContext before InitializeComponent, so the XAML bindings find it when they load. Name and
 * e-mail getters and setters go through the view model, while the Retry, search-again and
 * resend-invitation buttons and the connection label are set directly on the controls. Every edit
 * in the e-mail box raises emailChanged with the box's text, and the buttons raise events with no
 * data. Reset clears the entered data and turns off both resend offers.
 */
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Adds the account of the Windows domain user (068 KerberosAddAccountWizardController): the controller
    /// fills the e-mail address and names from the directory; the resend offers show only when it allows them,
    /// and a lost directory connection offers a new search.
    /// </summary>
    public partial class KerberosAddAccountWizard : BaseWindow, IKerberosAddAccountWizard
    {
        /// <summary>
        /// One instance serves for the window's whole lifetime, shared by the setters and the
        /// bindings.
        /// </summary>
        private AddAccountWizardViewModel _vwmAddAccountWizard;

        public KerberosAddAccountWizard()
        {
            // The confirmation-mail resend starts off and is turned on only through
            // SetAllowResendConfirmationMail.
            _vwmAddAccountWizard = new AddAccountWizardViewModel { AllowResendConfirmationMail = false };
            DataContext = _vwmAddAccountWizard;
            InitializeComponent();
        }

        public event ClickEventHandler continueClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler retryClicked;
        public event ClickEventHandler retryAccountSearchClicked;
        public event ClickEventHandler resendConfirmationMailClicked;
        public event ClickEventHandler resendInvitationClicked;
        public event genericEventHandler<string> emailChanged;

        /// <summary>
        /// The invitation offer is shown by setting the button's visibility directly, unlike the
        /// confirmation offer, which goes through the view model.
        /// </summary>
        public void SetAllowResendInvitationMail(bool pValue) { btnResendInvitation.Visibility = Shown(pValue); }
        public void SetAllowResendConfirmationMail(bool pValue) { _vwmAddAccountWizard.AllowResendConfirmationMail = pValue; }

        public string GetEmailAddress() { return _vwmAddAccountWizard.EmailAddress; }
        public string GetFirstName() { return _vwmAddAccountWizard.FirstName; }
        public string GetLastName() { return _vwmAddAccountWizard.LastName; }

        public void SetUsername(string pValue) { _vwmAddAccountWizard.Username = pValue; }
        public void SetEmailAddress(string pValue) { _vwmAddAccountWizard.EmailAddress = pValue; }
        public void SetFirstName(string pValue) { _vwmAddAccountWizard.FirstName = pValue; }
        public void SetLastName(string pValue) { _vwmAddAccountWizard.LastName = pValue; }
        public void SetAccountStatus(GUIAccountStatus pValue) { _vwmAddAccountWizard.AccountStatus = pValue; }

        /// <summary>
        /// A failed check (Invalid or Error) offers Retry.
        /// </summary>
        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            _vwmAddAccountWizard.ValidationStatus = pValue;
            // Invalid or Error shows Retry; any other status hides it again.
            btnRetry.Visibility = Shown(pValue == GUIValidationStatus.Invalid || pValue == GUIValidationStatus.Error);
        }

        public void SetConnected(bool pValue)
        {
            // The label text is chosen here from the flag, and the search-again button below
            // appears only while the directory can't be reached.
            lblConnected.Text = pValue ? "Connected to the domain directory." : "The domain directory can't be reached.";
            btnRetryAccountSearch.Visibility = Shown(!pValue);
        }

        public void Reset()
        {
            // The chained assignment empties all three values. Username, account status and
            // validation status are left as they are.
            _vwmAddAccountWizard.EmailAddress = _vwmAddAccountWizard.FirstName = _vwmAddAccountWizard.LastName = string.Empty;
            _vwmAddAccountWizard.AllowResendConfirmationMail = false;
            // Both resend offers are turned off, each by its own route: the view model for
            // confirmation and the button itself for invitation.
            btnResendInvitation.Visibility = Visibility.Collapsed;
        }

        private void txtEmailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This fires on every change with the raw text of the box, not the view model's value.
            emailChanged?.Invoke(txtEmailAddress.Text);
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e) { continueClicked?.Invoke(); }
        private void btnCancel_Click(object sender, RoutedEventArgs e) { cancelClicked?.Invoke(); }
        private void btnRetry_Click(object sender, RoutedEventArgs e) { retryClicked?.Invoke(); }
        private void btnRetryAccountSearch_Click(object sender, RoutedEventArgs e) { retryAccountSearchClicked?.Invoke(); }
        private void btnResendConfirmationMail_Click(object sender, RoutedEventArgs e) { resendConfirmationMailClicked?.Invoke(); }
        private void btnResendInvitation_Click(object sender, RoutedEventArgs e) { resendInvitationClicked?.Invoke(); }
    }
}
