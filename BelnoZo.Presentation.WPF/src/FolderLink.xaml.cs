/*
 * Backs a WPF dialog for sending a folder link. The constructor creates a FolderLinkViewModel and
 * makes it the window's DataContext, and the IFolderLink setters and getters read and write that
 * view model, so the XAML bindings and the calling code share one state. The caller fills the form
 * through the setters, subscribes to okClicked and cancelClicked, and reads the values back
 * through the getters once a button raises its event. The recipient box gets its autocomplete list
 * through pass-through methods. The download-count box rejects typed or pasted text that holds
 * anything other than digits or control characters.
 */
using System;
using System.CodeDom.Compiler;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace BelnoZo.Presentation.WPF
{
    public partial class FolderLink : BaseWindow, BelnoZo.Presentation.Interfaces.IFolderLink
    {
        /// <summary>
        /// One view model for the window's lifetime; every getter except GetPassword reads from it,
        /// so callers see whatever the bound controls last wrote.
        /// </summary>
        private readonly FolderLinkViewModel _vwmFolderLink;

        /// <summary>
        /// The view model becomes the DataContext before InitializeComponent builds the XAML
        /// elements, so their bindings find it from the start; txtTo is focused only afterwards
        /// because InitializeComponent is what creates and assigns that field.
        /// </summary>
        public FolderLink()
        {
            _vwmFolderLink = new FolderLinkViewModel();
            this.DataContext = _vwmFolderLink;

            InitializeComponent();

            txtTo.Focus();
        }

        /// <summary>
        /// Raised from the Send and Cancel click handlers below with no arguments; with no
        /// subscriber a click does nothing further in this class.
        /// </summary>
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler okClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;

        public void SetFolderName(string pValue)
        {
            _vwmFolderLink.FileName = pValue;
        }

        public void SetTo(string pValue)
        {
            _vwmFolderLink.To = pValue;
        }

        public string GetTo()
        {
            return _vwmFolderLink.To;
        }

        public void SetMessage(string pValue)
        {
            _vwmFolderLink.Message = pValue;
        }

        public string GetMessage()
        {
            return _vwmFolderLink.Message;
        }

        public void SetNotifyMe(bool pValue)
        {
            _vwmFolderLink.NotifyMe = pValue;
        }

        public bool GetNotifyMe()
        {
            return _vwmFolderLink.NotifyMe;
        }

        public void SetExpireChecked(bool pValue)
        {
            _vwmFolderLink.ExpireChecked = pValue;
        }

        public void SetForceFolderLinkExpiry(bool pValue)
        {
            _vwmFolderLink.ForceFolderLinkExpiry = pValue;
        }

        public bool GetExpireChecked()
        {
            return _vwmFolderLink.ExpireChecked;
        }

        public void SetNumberOfDaysAvailable(int pValue)
        {
            _vwmFolderLink.DaysAvailable = pValue;
        }

        public int GetNumberOfDaysAvailable()
        {
            return _vwmFolderLink.DaysAvailable;
        }

        public void SetNumberOfDownloads(int pValue)
        {
            _vwmFolderLink.NumberOfDownloads = pValue;
        }

        public int GetNumberOfDownloads()
        {
            return _vwmFolderLink.NumberOfDownloads;
        }

        public void SetMaxDownloadsChecked(bool pValue)
        {
            _vwmFolderLink.MaxDownloadsChecked = pValue;
        }

        public bool GetMaxDownloadsChecked()
        {
            return _vwmFolderLink.MaxDownloadsChecked;
        }

        public void SetPasswordProtectChecked(bool pValue)
        {
            _vwmFolderLink.PasswordProtectChecked = pValue;
        }

        public bool GetPasswordProtectChecked()
        {
            return _vwmFolderLink.PasswordProtectChecked;
        }

        public void SetPassword(string pValue)
        {
            _vwmFolderLink.Password = pValue;
        }

        /// <summary>
        /// Reads the PasswordBox's Password directly rather than the view model's Password, so the
        /// result is the box's current text, which can differ from the value last passed to
        /// SetPassword.
        /// </summary>
        public string GetPassword()
        {
            return txtPassword.Password;
        }

        public void SetAllowChangesChecked(bool pValue)
        {
            _vwmFolderLink.AllowChangesChecked = pValue;
        }

        public bool GetAllowChangesChecked()
        {
            return _vwmFolderLink.AllowChangesChecked;
        }

        public void SetMaxDaysAvailable(int pValue)
        {
            _vwmFolderLink.MaxDaysAvailable = pValue;
        }

        public void SetHasWriteAccess(bool pValue)
        {
            _vwmFolderLink.HasWriteAccess = pValue;
        }

        /// <summary>
        /// Explicit IForm members forward to the Window's own Close and Show for callers that hold
        /// the window only through the interface.
        /// </summary>
        void BelnoZo.Presentation.Interfaces.IForm.Close()
        {
            this.Close();
        }

        void BelnoZo.Presentation.Interfaces.IForm.Show()
        {
            this.Show();
        }

        #region Private Methods

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips the call when nothing has subscribed, which would otherwise
            // throw a NullReferenceException.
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

        #endregion

        #region AutoComplete
        /// <summary>
        /// Pass-through to the recipient box's own list; any matching on pDisplayName and pKeyWords
        /// happens inside that control.
        /// </summary>
        public void SetAutoCompleteEntry(string pDisplayName, string[] pKeyWords)
        {
            txtTo.AddItem(pDisplayName, pKeyWords);
        }

        public void RemoveAutoCompleteEntry(string pDisplayName)
        {
            txtTo.RemoveItem(pDisplayName);
        }

        public void ClearAutoCompleteEntries()
        {
            txtTo.ClearList();
        }
        #endregion

        #region Validate Numeric input
        /// <summary>
        /// Setting Handled to true stops the typed text from reaching the box, so a keystroke
        /// containing any character that IsDigit rejects is dropped.
        /// </summary>
        private void txtNumberOfDownloads_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsDigit(e.Text);
        }
        /// <summary>
        /// The typing check does not cover paste, so this handler cancels any paste whose data is
        /// not a string or holds a rejected character; for example, pasting "12a" is cancelled
        /// while "12" goes through.
        /// </summary>
        private void txtNumberOfDownloads_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsDigit(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// True when every character is a digit or a control character; an empty string passes
        /// because TrueForAll holds on an empty array, and Char.IsDigit accepts any Unicode decimal
        /// digit, not only 0 to 9.
        /// </summary>
        private bool IsDigit(String text)
        {
            return Array.TrueForAll<Char>(text.ToCharArray(),
                delegate (Char c) { return Char.IsDigit(c) || Char.IsControl(c); });
        }

        #endregion
    }
}
