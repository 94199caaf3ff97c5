using System.Windows;
using System.Windows.Controls;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for RequestPassword.xaml
    /// </summary>
    public partial class RequestPassword : BaseWindow, IRequestPassword
    {
        #region Private Members

        /// <summary>
        /// View Model
        /// </summary>
        private RequestPasswordViewModel _vwmRequestPassword;

        /// <summary>
        /// Email for account
        /// </summary>
        private string _strEmail = string.Empty;

        /// <summary>
        /// Workspace label
        /// </summary>
        private string _strLabel = string.Empty;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public RequestPassword()
        {
            // The view model is created and set as DataContext before InitializeComponent, so the
            // Message binding resolves as soon as the XAML is loaded.
            _vwmRequestPassword = new RequestPasswordViewModel();
            DataContext = _vwmRequestPassword;
            InitializeComponent();
            // Puts the caret in the password box so the user can type at once.
            txtPassword.Focus();
        }

        #region Public Methods

        /// <summary>
        /// Ok clicked event 
        /// </summary>
        public event ClickEventHandler okClicked;

        /// <summary>
        /// Cancel clicked event 
        /// </summary>
        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Get entered password
        /// </summary>
        /// <returns></returns>
        public string GetPassword()
        {
            // The PasswordBox in the XAML has no binding to Password, so the typed text is read
            // from the box itself.
            return txtPassword.Password;
        }

        /// <summary>
        /// Set email of connected account
        /// </summary>
        /// <param name="pEmail"></param>
        public void SetAccount(string pEmail)
        {
            _strEmail = pEmail;
            // Both setters rebuild the whole message from the stored label and email, so they may
            // be called in either order; a value not yet set appears as an empty string.
            _vwmRequestPassword.Message = string.Format(LocalizedStrings.RequestPassword_Text, _strLabel, _strEmail);
        }

        /// <summary>
        /// Set workspace label
        /// </summary>
        /// <param name="pLabel"></param>
        public void SetWorkspace(string pLabel)
        {
            _strLabel = pLabel;
            _vwmRequestPassword.Message = string.Format(LocalizedStrings.RequestPassword_Text, _strLabel, _strEmail);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raises okClicked only; closing the window is left to the handler.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (okClicked != null)
                okClicked();
        }

        /// <summary>
        /// Raises cancelClicked only; IsCancel also maps the Escape key to this handler.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
                cancelClicked();
        }

        #endregion

        /// <summary>
        /// Interface implementation: Close method
        /// </summary>
        void IForm.Close()
        {
            // Explicit interface members forward to the window so callers holding only the
            // interface can close or show it.
            base.Close();
        }

        /// <summary>
        /// Interface implementation: Show method
        /// </summary>
        void IForm.Show()
        {
            base.Show();
        }
    }
}
