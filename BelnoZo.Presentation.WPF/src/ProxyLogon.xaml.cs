/*
 * Keeps two separate things: the text fields, read by getUserName and GetPassword, and a stored
 * NetworkCredential that setCredentials puts in and getCredentials returns. Typing in the fields
 * does not change the stored object, so getCredentials returns what was last set, not what was
 * typed.
 */
using System.Net;
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Asks for the proxy's credentials (068 ProxyLogonController): it reads the entered user name and password,
    /// and hands the credentials it accepted back through getCredentials.
    /// </summary>
    public partial class ProxyLogon : BaseWindow, IProxyLogon
    {
        private NetworkCredential _objCredentials;

        public ProxyLogon()
        {
            InitializeComponent();
            txtUserName.Focus();
        }

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;

        public string getUserName()
        {
            return txtUserName.Text;
        }

        public string GetPassword()
        {
            return txtPassword.Password;
        }

        public void setCredentials(NetworkCredential pValue)
        {
            _objCredentials = pValue;
            // A null credential stores null and clears both fields.
            txtUserName.Text = pValue?.UserName ?? string.Empty;
            txtPassword.Password = pValue?.Password ?? string.Empty;
        }

        public NetworkCredential getCredentials()
        {
            return _objCredentials;
        }

        public void setUrl(string pValue)
        {
            // The URL is inserted into the sentence exactly as given.
            lblUrl.Text = "The proxy asks for a user name and password to reach " + pValue + ".";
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
