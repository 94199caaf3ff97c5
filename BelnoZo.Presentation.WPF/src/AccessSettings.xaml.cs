/*
 * Window that edits per-user access settings through an AccessSettingsViewModel, which it creates
 * and binds as its data context. The get, set, add, update and remove calls pass straight to that
 * view model. The setHide calls collapse a column and flip the matching Show flag. The OK and
 * Cancel buttons only raise okClicked and cancelClicked, so subscribers read the results back
 * through getUsers and getOpenEmail2Folder.
 */
using BelnoZo.Presentation;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;
using System.Windows;
namespace BelnoZo.Presentation.WPF 
{
    public partial class AccessSettings : BaseWindow, IAccessSettings
    {
        AccessSettingsViewModel _vwmAccessSettings;
        public AccessSettings()
        {
            _vwmAccessSettings = new AccessSettingsViewModel();
            // The data context is set before InitializeComponent so that bindings created while
            // the XAML loads resolve against the view model straight away.
            this.DataContext = _vwmAccessSettings;
            this.InitializeComponent();
        }

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;

        public void setOpenEmail2Folder(bool pValue)
        {
            _vwmAccessSettings.Email2Folder = pValue;
        }

        public bool getOpenEmail2Folder()
        {
            return _vwmAccessSettings.Email2Folder;
        }

        public void setFileserverLabel(string pLabel)
        {
            _vwmAccessSettings.FileserverLabel = pLabel;
        }

        public void addUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings)
        {
            this._vwmAccessSettings.AddUser(pEmail, pName, pStatus, pAccessSettings);
        }

        public void updateUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings)
        {
            this._vwmAccessSettings.UpdateUser(pEmail, pName, pStatus, pAccessSettings);
        }

        public void removeUser(string pEmail)
        {
            this._vwmAccessSettings.RemoveUser(pEmail);
        }

        public Dictionary<string, Dictionary<string, bool>> getUsers()
        {
            return this._vwmAccessSettings.GetUsers();
        }

        public void setHideEmail2FolderSettings(bool pValue)
        {
            // A width of 0 hides the column and NaN returns it to automatic sizing. The view model
            // flag gets the opposite of pValue, so hiding the column turns
            // ShowEmail2FolderSettings false; the two methods below work the same way.
            if (pValue)
            {
                gvcEmail2Folder.Width = 0;
            }
            else
            {
                gvcEmail2Folder.Width = double.NaN;
            }
            _vwmAccessSettings.ShowEmail2FolderSettings = !pValue;
        }

        public void setHideAllowInviteSettings(bool pValue)
        {
            if (pValue)
            {
                gvcInvite.Width = 0;
            }
            else
            {
                gvcInvite.Width = double.NaN;
            }
            _vwmAccessSettings.ShowAllowInviteSettings = !pValue;
        }

        public void setHideAllowWidgetSettings(bool pValue)
        {
            if (pValue)
            {
                gvcWidget.Width = 0;
            }
            else
            {
                gvcWidget.Width = double.NaN;
            }
            _vwmAccessSettings.ShowAllowWidgetSettings = !pValue;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A null event means no handler is attached, and the click then does nothing.
            if (okClicked != null)
            {
                okClicked();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }
    }
}
