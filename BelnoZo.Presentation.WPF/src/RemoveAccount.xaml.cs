/*
 * A confirmation window that removes nothing itself: SetEmailAddress fills in the question, and
 * the OK and Cancel buttons only raise okClicked and cancelClicked.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Confirms the removal of an account (068 RemoveAccountController).
    /// </summary>
    public partial class RemoveAccount : BaseWindow, IRemoveAccount
    {
        public RemoveAccount()
        {
            InitializeComponent();
        }

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;

        public void SetEmailAddress(string pValue)
        {
            // Each call replaces the whole sentence, so only the address from the last call is
            // shown; a null address leaves an empty gap in the text.
            lblRemoveAccount.Text = "Remove the account " + pValue + " from this computer?";
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            okClicked?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelClicked?.Invoke();
        }
    }
}
