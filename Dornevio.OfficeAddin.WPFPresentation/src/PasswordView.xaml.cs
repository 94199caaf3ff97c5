/*
 * Modal password prompt in which OK stays disabled until at least three characters are typed. It
 * ends through OK (true), Cancel (false) or Options (false, with IsOptionsClicked set).
 */
using System.Windows;
using System.Windows.Input;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public partial class PasswordView : Window
    {
        public PasswordView()
        {
            InitializeComponent();
            btnOk.IsEnabled = false;
        }

        public string Password
        {
            get { return this.txtPassword.Password; }
        }

        public bool IsOptionsClicked { get; set; }

        public bool GetPassword()
        {
            // ShowDialog returns a nullable result, and only an explicit true counts as accepted.
            var res = ShowDialog();
            return (res.HasValue && res.Value == true);
        }

        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.PasswordBox pb = (System.Windows.Controls.PasswordBox)sender;
            // Re-evaluated on every change, so deleting from "abc" back to "ab" disables OK again.
            btnOk.IsEnabled = pb.Password.Length >= 3;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On load, moves keyboard focus to the next focusable element in tab order.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            IsOptionsClicked = true;
            DialogResult = false;
        }
    }
}
