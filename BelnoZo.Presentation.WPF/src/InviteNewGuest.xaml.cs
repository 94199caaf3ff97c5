/*
 * Presents the invitation form and keeps its state in the controls themselves. Paired set and get
 * methods write and read the recipient box, the message box and five right check boxes, and
 * separate setters disable or hide single rights. OK and Cancel raise events with no data, so the
 * entered values are read back through the getters. Three of the five rights can be hidden;
 * read-only and folder link can only be disabled.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Invites a guest to a workspace or one of its folders (068 InviteNewGuestController): recipients, message
    /// and the guest's rights, each right shown, enabled and hidden as the controller says.
    /// </summary>
    public partial class InviteNewGuest : BaseWindow, IInviteNewGuest
    {
        public InviteNewGuest()
        {
            InitializeComponent();
            // Focusing in the constructor puts the caret in the recipient box when the window
            // opens.
            txtTo.Focus();
        }

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;

        public void SetFileserverLabel(string pValue)
        {
            lblWorkspace.Text = pValue;
        }

        public void SetFolderPath(string pPath)
        {
            lblFolderPath.Text = pPath;
            // A null or empty path hides the label, so no folder line shows.
            lblFolderPath.Visibility = Shown(!string.IsNullOrEmpty(pPath));
        }

        public void SetTo(string pValue)
        {
            txtTo.Text = pValue;
        }

        public string GetTo()
        {
            return txtTo.Text;
        }

        public void SetMessage(string pValue)
        {
            txtMessage.Text = pValue;
        }

        public string GetMessage()
        {
            return txtMessage.Text;
        }

        public void SetDefaultMessage(string pWorkspaceLabel, string pAccountName, bool isFolder)
        {
            // isFolder picks the folder or the default template. Both receive the workspace label
            // and the account name as the first and second format arguments, and any text already
            // typed is overwritten.
            txtMessage.Text = string.Format(isFolder ? LocalizedStrings.InviteNewGuest_txtFolderMessage : LocalizedStrings.InviteNewGuest_txtDefaultMessage, pWorkspaceLabel, pAccountName);
        }

        public void ClearAutoCompleteEntries()
        {
            txtTo.ClearList();
        }

        /// <summary>
        /// These setters change only the check state. Enabling and hiding are separate calls, so a
        /// right can be checked but locked, or checked but hidden.
        /// </summary>
        public void setReadOnly(bool pValue) { chkReadOnly.IsChecked = pValue; }
        public void setEmail2Folder(bool pValue) { chkEmail2Folder.IsChecked = pValue; }
        public void setAllowInvite(bool pValue) { chkAllowInvite.IsChecked = pValue; }
        public void setAllowFolderLink(bool pValue) { chkAllowFolderLink.IsChecked = pValue; }
        public void setAllowWidget(bool pValue) { chkAllowWidget.IsChecked = pValue; }

        /// <summary>
        /// IsChecked is nullable, so an indeterminate box reads as false.
        /// </summary>
        public bool getReadOnly() { return chkReadOnly.IsChecked == true; }
        public bool getEmail2Folder() { return chkEmail2Folder.IsChecked == true; }
        public bool getAllowInvite() { return chkAllowInvite.IsChecked == true; }
        public bool getAllowFolderLink() { return chkAllowFolderLink.IsChecked == true; }
        public bool getAllowWidget() { return chkAllowWidget.IsChecked == true; }

        /// <summary>
        /// A disabled box keeps its check state and still reports it through its getter.
        /// </summary>
        public void setCanChangeReadOnly(bool pValue) { chkReadOnly.IsEnabled = pValue; }
        public void setCanChangeEmail2Folder(bool pValue) { chkEmail2Folder.IsEnabled = pValue; }
        public void setCanChangeAllowInvite(bool pValue) { chkAllowInvite.IsEnabled = pValue; }
        public void setCanChangeAllowFolderLink(bool pValue) { chkAllowFolderLink.IsEnabled = pValue; }
        public void setCanChangeAllowWidget(bool pValue) { chkAllowWidget.IsEnabled = pValue; }

        /// <summary>
        /// The flag is inverted, so true hides the box. A hidden box still keeps its check state,
        /// and the matching getter still returns it.
        /// </summary>
        public void setHideEmail2FolderSettings(bool pValue) { chkEmail2Folder.Visibility = Shown(!pValue); }
        public void setHideAllowInviteSettings(bool pValue) { chkAllowInvite.Visibility = Shown(!pValue); }
        public void setHideAllowWidgetSettings(bool pValue) { chkAllowWidget.Visibility = Shown(!pValue); }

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
