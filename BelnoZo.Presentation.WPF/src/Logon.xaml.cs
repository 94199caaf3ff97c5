/*
 * Keeps one ObservableCollection of per-account view models, shown by an ItemsControl. Accounts
 * are found by e-mail with letter case ignored, and the per-account setters go through a helper
 * that does nothing when no account matches. The buttons and the forgot-password link in each row
 * find their account through the control's DataContext and raise events with its e-mail; log-on
 * also passes the password, the two-factor code and the remember choice. Passwords are synced both
 * ways: a row's box is filled from its view model when it loads, and each edit is copied back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Logs accounts on and off (068 LogonController): one LogonItemViewModel per account. A setter for an
    /// account the window doesn't list does nothing. Each account's password lives in its PasswordBox, which
    /// can't be bound, and is copied to and from its view model.
    /// </summary>
    public partial class Logon : BaseWindow, ILogon
    {
        /// <summary>
        /// The collection is bound once in the constructor. SetAccounts clears and refills it
        /// rather than replacing it, so the binding keeps working.
        /// </summary>
        private readonly ObservableCollection<LogonItemViewModel> _lstAccounts = new ObservableCollection<LogonItemViewModel>();

        public Logon()
        {
            InitializeComponent();
            icAccounts.ItemsSource = _lstAccounts;
        }

        public event genericEventHandler<string, string, string, bool> logonClicked;
        public event genericEventHandler<string> logoffClicked;
        public event genericEventHandler<string> forgotPasswordClicked;
        public event genericEventHandler addAccountClicked;

        public void SetHideAddAccount(bool pValue)
        {
            btnAddAccount.Visibility = Shown(!pValue);
        }

        public void SetUseComputerCredentials(bool pValue)
        {
            lblComputerCredentials.Visibility = Shown(pValue);
        }

        public void SetAccounts(Dictionary<string, GUILogonState> lstEmails)
        {
            // Clearing drops the passwords, codes and flags set for earlier accounts.
            _lstAccounts.Clear();
            // Unlike AddAccount, this does no duplicate check. Keys that differ only in letter
            // case give two rows, and later lookups find the first one.
            foreach (KeyValuePair<string, GUILogonState> kvp in lstEmails)
                _lstAccounts.Add(new LogonItemViewModel(kvp.Key, kvp.Value));
        }

        public void AddAccount(string pEmail, GUILogonState pLogonState)
        {
            // An e-mail already listed, in any letter case, is ignored and keeps its current
            // state.
            if (account(pEmail) == null)
                _lstAccounts.Add(new LogonItemViewModel(pEmail, pLogonState));
        }

        public void RemoveAccount(string pEmail)
        {
            // If no account matches, Remove gets null, finds nothing and leaves the list as it
            // was.
            _lstAccounts.Remove(account(pEmail));
        }

        public void SetPassword(string pEmail, string pSecurePassword)
        {
            LogonItemViewModel objAccount = account(pEmail);
            if (objAccount == null)
                return;
            objAccount.Password = pSecurePassword;
            // The row's container may not exist yet, so the as-cast gives null. In that case only
            // the view model is updated, and txtPassword_Loaded copies the value into the box
            // later.
            ContentPresenter objItem = icAccounts.ItemContainerGenerator.ContainerFromItem(objAccount) as ContentPresenter;
            // FindName searches the template instance of that row only, so it finds that account's
            // own password box.
            if (objItem?.ContentTemplate.FindName("txtPassword", objItem) is PasswordBox objPasswordBox)
                objPasswordBox.Password = objAccount.Password;
        }

        public void SetUseTwoFactorAuth(string pEmail, bool pValue) { with(pEmail, a => a.UseTwoFactorAuth = pValue); }
        public void SetLogonStatus(string pEmail, GUILogonState pState) { with(pEmail, a => a.State = pState); }
        public void SetRememberPassword(string pEmail, bool pRemember) { with(pEmail, a => a.RememberPassword = pRemember); }
        public void AllowRememberPassword(string pEmail, bool pRemember) { with(pEmail, a => a.AllowRememberPassword = pRemember); }
        public void SetUsername(string pEmail, string pUsername) { with(pEmail, a => a.Username = pUsername); }
        public void SetSamlFormAuth(string pEmail, bool useFormAuth) { with(pEmail, a => a.SamlFormAuth = useFormAuth); }
        public void UseUsername(string pEmail, bool pShowUsername) { with(pEmail, a => a.UseUsername = pShowUsername); }
        public void AllowForgotPassword(string pEmail, bool pAllow) { with(pEmail, a => a.AllowForgotPassword = pAllow); }
        public void ClearTwoFactorAuthCode(string email) { with(email, a => a.TwoFactorCode = string.Empty); }

        public string GetUsername(string pEmail)
        {
            return account(pEmail)?.Username;
        }

        private LogonItemViewModel account(string pEmail)
        {
            // Two e-mails that differ only in letter case count as the same account.
            return _lstAccounts.FirstOrDefault(a => string.Equals(a.Email, pEmail, StringComparison.OrdinalIgnoreCase));
        }

        private void with(string pEmail, Action<LogonItemViewModel> pSet)
        {
            LogonItemViewModel objAccount = account(pEmail);
            // An unknown e-mail is skipped without any error.
            if (objAccount != null)
                pSet(objAccount);
        }

        /// <summary>
        /// The account of a control in the list (a button, the password box, or the hyperlink).
        /// </summary>
        private static LogonItemViewModel itemOf(object sender)
        {
            // Buttons and the password box are FrameworkElements, while the hyperlink is a
            // FrameworkContentElement, hence the fallback. The cast expects the sender's
            // DataContext to be a row view model.
            return (LogonItemViewModel)((sender as FrameworkElement)?.DataContext ?? ((FrameworkContentElement)sender).DataContext);
        }

        /// <summary>
        /// Runs when a row's template is realized and fills the box, for example with a password
        /// that SetPassword stored before the row existed.
        /// </summary>
        private void txtPassword_Loaded(object sender, RoutedEventArgs e)
        {
            ((PasswordBox)sender).Password = itemOf(sender).Password;
        }

        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Every edit is copied at once, so the view model always holds what the log-on click
            // sends.
            itemOf(sender).Password = ((PasswordBox)sender).Password;
        }

        private void btnLogon_Click(object sender, RoutedEventArgs e)
        {
            LogonItemViewModel objAccount = itemOf(sender);
            // All four values are read from the row's view model at the moment of the click.
            logonClicked?.Invoke(objAccount.Email, objAccount.Password, objAccount.TwoFactorCode, objAccount.RememberPassword);
        }

        private void btnLogoff_Click(object sender, RoutedEventArgs e)
        {
            logoffClicked?.Invoke(itemOf(sender).Email);
        }

        private void lnkForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            forgotPasswordClicked?.Invoke(itemOf(sender).Email);
        }

        private void btnAddAccount_Click(object sender, RoutedEventArgs e)
        {
            addAccountClicked?.Invoke();
        }
    }
}
