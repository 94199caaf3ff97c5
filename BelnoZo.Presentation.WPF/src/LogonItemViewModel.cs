using System.Runtime.CompilerServices;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// One account of the log-on window (Logon) and the entry the EnterClicked delegate (KnightRiderEventArgs.cs)
    /// hands on (written for the build: the tree has none): what 047 ILogon sets per account, and what the user
    /// enters for it. Log on is offered unless the account is logged on or being logged on; log off only when it
    /// is logged on. A SAML form account logs on with its stored password, so it shows no password box.
    /// </summary>
    public class LogonItemViewModel : ViewModel
    {
        private GUILogonState _enmState;
        private string _strPassword = string.Empty;
        private string _strTwoFactorCode = string.Empty;
        private string _strUsername = string.Empty;
        private bool _blnRememberPassword;
        private bool _blnAllowRememberPassword = true;
        private bool _blnAllowForgotPassword = true;
        private bool _blnUseTwoFactorAuth;
        private bool _blnUseUsername;
        private bool _blnSamlFormAuth;

        public LogonItemViewModel(string pEmail, GUILogonState pState)
        {
            Email = pEmail;
            _enmState = pState;
        }

        public string Email { get; }

        public GUILogonState State
        {
            get { return _enmState; }
            set
            {
                set(ref _enmState, value);
                onPropertyChanged("CanLogon");
                onPropertyChanged("CanLogoff");
            }
        }

        public bool CanLogon => _enmState != GUILogonState.LoggedOn && _enmState != GUILogonState.Processing;
        public bool CanLogoff => _enmState == GUILogonState.LoggedOn;

        public string Password { get { return _strPassword; } set { set(ref _strPassword, value ?? string.Empty); } }
        public string TwoFactorCode { get { return _strTwoFactorCode; } set { set(ref _strTwoFactorCode, value); } }
        public string Username { get { return _strUsername; } set { set(ref _strUsername, value); } }
        public bool RememberPassword { get { return _blnRememberPassword; } set { set(ref _blnRememberPassword, value); } }
        public bool AllowRememberPassword { get { return _blnAllowRememberPassword; } set { set(ref _blnAllowRememberPassword, value); } }
        public bool AllowForgotPassword { get { return _blnAllowForgotPassword; } set { set(ref _blnAllowForgotPassword, value); } }
        public bool UseTwoFactorAuth { get { return _blnUseTwoFactorAuth; } set { set(ref _blnUseTwoFactorAuth, value); } }
        public bool UseUsername { get { return _blnUseUsername; } set { set(ref _blnUseUsername, value); } }

        public bool SamlFormAuth
        {
            get { return _blnSamlFormAuth; }
            set
            {
                set(ref _blnSamlFormAuth, value);
                onPropertyChanged("ShowPassword");
            }
        }

        public bool ShowPassword => !_blnSamlFormAuth;

        private void set<T>(ref T pField, T pValue, [CallerMemberName] string pPropertyName = null)
        {
            pField = pValue;
            onPropertyChanged(pPropertyName);
        }
    }
}
