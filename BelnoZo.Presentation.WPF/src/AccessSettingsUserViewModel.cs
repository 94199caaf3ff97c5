/*
 * A bindable row holding one member's e-mail, name, status and permission flags for the access
 * settings list. Each setter stores the value and then raises onPropertyChanged with the
 * property's name, so bound views refresh.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// One member row of the access settings (written for the build from AccessSettingsViewModel, its caller).
    /// </summary>
    public class AccessSettingsUserViewModel : ViewModel
    {
        private string _strEmail;
        private string _strName;
        private GUIUserStatus _enmStatus;
        private bool _blnAllowE2F, _blnAllowFolderLink, _blnAllowInvite, _blnAllowWidget, _blnReadOnly;

        /// <summary>
        /// Setters notify even when the value is unchanged. The name strings must match the
        /// property names exactly: renaming a property without its string stops bound views from
        /// updating.
        /// </summary>
        public string Email { get { return _strEmail; } set { _strEmail = value; onPropertyChanged("Email"); } }

        public string Name { get { return _strName; } set { _strName = value; onPropertyChanged("Name"); } }

        public GUIUserStatus Status { get { return _enmStatus; } set { _enmStatus = value; onPropertyChanged("Status"); } }

        public bool AllowE2F { get { return _blnAllowE2F; } set { _blnAllowE2F = value; onPropertyChanged("AllowE2F"); } }

        public bool AllowFolderLink { get { return _blnAllowFolderLink; } set { _blnAllowFolderLink = value; onPropertyChanged("AllowFolderLink"); } }

        public bool AllowInvite { get { return _blnAllowInvite; } set { _blnAllowInvite = value; onPropertyChanged("AllowInvite"); } }

        public bool AllowWidget { get { return _blnAllowWidget; } set { _blnAllowWidget = value; onPropertyChanged("AllowWidget"); } }

        public bool ReadOnly { get { return _blnReadOnly; } set { _blnReadOnly = value; onPropertyChanged("ReadOnly"); } }
    }
}
