/*
 * Multi-step account wizard in which the controller drives every step and this window only shows
 * state and reports input. Text fields and flags live in a view model that the XAML binds to,
 * while passwords are read and written directly on PasswordBox controls. SetAccountStatus picks
 * which panel and which forward button are visible, and SetValidationStatus decides whether Retry
 * appears. Each click and every e-mail edit is raised as an event, and the controller then reads
 * the values back through the getters.
 */
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Adds an account (068 AddAccountWizardController). The e-mail address comes first (Next has it checked);
    /// the account status the controller then sets shows the log-on fields of an existing account, the fields
    /// of a new one, or the resend offer of an expired confirmation. Cancel hands on to the controller, which
    /// goes back to the e-mail address or closes. Passwords stay in their PasswordBoxes, which can't be bound.
    /// </summary>
    public partial class AddAccountWizard : BaseWindow, IAddAccountWizard
    {
        /// <summary>
        /// DataContext of the whole window; the getters and setters below go through it, so the
        /// bound controls and the controller always see the same values.
        /// </summary>
        private AddAccountWizardViewModel _vwmAddAccountWizard;

        public AddAccountWizard()
        {
            // The view model is assigned before InitializeComponent, so XAML bindings resolve
            // against it as soon as they are created.
            _vwmAddAccountWizard = new AddAccountWizardViewModel();
            DataContext = _vwmAddAccountWizard;
            InitializeComponent();
            txtEmailAddress.Focus();
        }

        public event ClickEventHandler continueClicked;
        public event ClickEventHandler nextClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler retryClicked;
        public event ClickEventHandler resendConfirmationMailClicked;
        public event ClickEventHandler termsOfServiceClicked;
        public event genericEventHandler<string> emailChanged;

        public void SetAllowResendConfirmationMail(bool pValue) { _vwmAddAccountWizard.AllowResendConfirmationMail = pValue; }

        public string GetEmailAddress() { return _vwmAddAccountWizard.EmailAddress; }
        public string GetFirstName() { return _vwmAddAccountWizard.FirstName; }
        public string GetLastName() { return _vwmAddAccountWizard.LastName; }
        public string GetTwoFactorCode() { return _vwmAddAccountWizard.TwoFactorCode; }
        public string GetUsername() { return _vwmAddAccountWizard.Username; }
        /// <summary>
        /// The three passwords are read straight from the controls, because PasswordBox.Password
        /// cannot be data-bound.
        /// </summary>
        public string GetConfirmedPassword() { return txtConfirmPassword.Password; }
        public string GetCreatePassword() { return txtCreatePassword.Password; }
        public string GetPassword() { return txtPassword.Password; }

        public void SetEmailAddress(string pValue) { _vwmAddAccountWizard.EmailAddress = pValue; }
        public void SetFirstName(string pValue) { _vwmAddAccountWizard.FirstName = pValue; }
        public void SetLastName(string pValue) { _vwmAddAccountWizard.LastName = pValue; }
        /// <summary>
        /// A null value becomes an empty string, so passing null clears the box.
        /// </summary>
        public void SetConfirmedPassword(string pValue) { txtConfirmPassword.Password = pValue ?? string.Empty; }
        public void SetCreatePassword(string pValue) { txtCreatePassword.Password = pValue ?? string.Empty; }
        public void SetPassword(string pValue) { txtPassword.Password = pValue ?? string.Empty; }
        public void SetTwoFactorAuth(bool usesTwoFactorAuth) { _vwmAddAccountWizard.UsesTwoFactorAuth = usesTwoFactorAuth; }
        public void ShowSamlUsername(bool visable) { _vwmAddAccountWizard.IsSamlUsernameVisable = visable; }

        /// <summary>
        /// Worked cases: existing_logged_off shows the log-on panel with Continue and hides Next;
        /// create_invited shows the create panel with Continue; confirmation_expired shows only the
        /// expired panel, with neither Continue nor Next; any other status shows no panel and only
        /// Next.
        /// </summary>
        public void SetAccountStatus(GUIAccountStatus pValue)
        {
            _vwmAddAccountWizard.AccountStatus = pValue;
            bool blnExisting = pValue == GUIAccountStatus.existing || pValue == GUIAccountStatus.existing_logged_off;
            bool blnCreate = pValue == GUIAccountStatus.create || pValue == GUIAccountStatus.create_invited;
            bool blnExpired = pValue == GUIAccountStatus.confirmation_expired;
            pnlExisting.Visibility = Shown(blnExisting);
            pnlCreate.Visibility = Shown(blnCreate);
            pnlConfirmationExpired.Visibility = Shown(blnExpired);
            btnContinue.Visibility = Shown(blnExisting || blnCreate);
            btnNext.Visibility = Shown(!blnExisting && !blnCreate && !blnExpired);
        }

        /// <summary>
        /// A failed check (invalid, Invalid or Error) offers Retry.
        /// </summary>
        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            _vwmAddAccountWizard.ValidationStatus = pValue;
            // The enum has both invalid and Invalid, and both are checked; any other status hides
            // Retry.
            btnRetry.Visibility = Shown(pValue == GUIValidationStatus.invalid || pValue == GUIValidationStatus.Invalid || pValue == GUIValidationStatus.Error);
        }

        /// <summary>
        /// Clears the names, user name, two-factor code and flag, and all three passwords, but
        /// keeps the e-mail address, the account status and the validation status.
        /// </summary>
        public void Reset()
        {
            _vwmAddAccountWizard.FirstName = _vwmAddAccountWizard.LastName = string.Empty;
            _vwmAddAccountWizard.Username = _vwmAddAccountWizard.TwoFactorCode = null;
            _vwmAddAccountWizard.UsesTwoFactorAuth = false;
            txtPassword.Clear();
            txtCreatePassword.Clear();
            txtConfirmPassword.Clear();
        }

        private void txtEmailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on every keystroke with the box's current text, so the controller can react
            // before Next is clicked.
            emailChanged?.Invoke(txtEmailAddress.Text);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e) { nextClicked?.Invoke(); }
        private void btnContinue_Click(object sender, RoutedEventArgs e) { continueClicked?.Invoke(); }
        private void btnCancel_Click(object sender, RoutedEventArgs e) { cancelClicked?.Invoke(); }
        private void btnRetry_Click(object sender, RoutedEventArgs e) { retryClicked?.Invoke(); }
        private void btnResendConfirmationMail_Click(object sender, RoutedEventArgs e) { resendConfirmationMailClicked?.Invoke(); }
        private void lnkTermsOfService_Click(object sender, RoutedEventArgs e) { termsOfServiceClicked?.Invoke(); }
    }
}
