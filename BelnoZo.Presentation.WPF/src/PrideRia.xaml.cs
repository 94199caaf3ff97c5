using System;
using System.Windows;
using System.Windows.Input;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    public partial class PrideRia : BaseWindow, IPrideRia
    {
        PrideRiaViewModel _vwmPrideRia;

        public PrideRia()
        {
            // The DataContext has to be set before InitializeComponent, so the XAML bindings
            // resolve against this view model as soon as they are created.
            _vwmPrideRia = new PrideRiaViewModel();
            this.DataContext = _vwmPrideRia;

            this.InitializeComponent();
            // This gives the recipient box keyboard focus once the window opens.
            this.txtTo.Focus();
        }

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Sets the name of the file to share.
        /// </summary>
        /// <param name="pValue">The name of the file.</param>
        public void SetFileName(string pValue)
        {
            _vwmPrideRia.FileName = pValue;
        }

        /// <summary>
        /// Sets the recipient of the PrideRia.
        /// </summary>
        /// <param name="pValue">The recipient.</param>
        public void SetTo(string pValue)
        {
            _vwmPrideRia.To = pValue;
        }

        /// <summary>
        /// Gets the recipients of the prideria.
        /// </summary>
        public string GetTo()
        {
            return _vwmPrideRia.To;
        }

        /// <summary>
        /// Sets the message for the receiver of the prideria.
        /// </summary>
        /// <param name="pValue">The message.</param>
        public void SetMessage(string pValue)
        {
            _vwmPrideRia.Message = pValue;
        }

        /// <summary>
        /// Gets the message for the receiver of the prideria.
        /// </summary>
        public string GetMessage()
        {
            return _vwmPrideRia.Message;
        }

        /// <summary>
        /// Sets whether the sender wants to get notified when the recipient has downloaded the link.
        /// </summary>
        /// <param name="pValue">Whether to notifyme.</param>
        public void SetNotifyMe( bool pValue )
        {
            _vwmPrideRia.NotifyMe = pValue;
        }

        /// <summary>
        /// Gets whether the sender wants to get notified when the recipient has downloaded the link.
        /// </summary>
        public bool GetNotifyMe()
        {
            return _vwmPrideRia.NotifyMe;
        }

        /// <summary>
        /// Sets whether the link is expirable.
        /// </summary>
        /// <param name="pValue">Whether the link is expirable.</param>
        public void SetExpireChecked(bool pValue)
        {
            _vwmPrideRia.ExpireChecked = pValue;
        }

        /// <summary>
        /// Sets whether the number of days available can be edited.
        /// </summary>
        /// <param name="pValue">True if the user can edit the days available.</param>
        public void SetForcePrideRiaExpiry(bool pValue)
        {
            // This only stores the flag on the view model. Nothing in this window uses it.
            _vwmPrideRia.ForcePrideRiaExpiry = pValue;
        }

        /// <summary>
        /// Gets whether the link is expirable.
        /// </summary>
        public bool GetExpireChecked()
        {
            return _vwmPrideRia.ExpireChecked;
        }

        /// <summary>
        /// Sets the number of days that the link is available.
        /// </summary>
        /// <param name="pValue">The number of days.</param>
        public void SetNumberOfDaysAvailable(int pValue)
        {
            _vwmPrideRia.DaysAvailable = pValue;
        }

        /// <summary>
        /// Gets the number of days that the link is available.
        /// </summary>
        public int GetNumberOfDaysAvailable()
        {
            return _vwmPrideRia.DaysAvailable;
        }

        /// <summary>
        /// Sets the number of times that the link can be downloaded.
        /// </summary>
        /// <param name="pValue">The number of times.</param>
        public void SetNumberOfDownloads(int pValue)
        {
            _vwmPrideRia.NumberOfDownloads = pValue;
        }

        /// <summary>
        /// Gets the number of times that the link can be downloaded.
        /// </summary>
        public int GetNumberOfDownloads()
        {
            return _vwmPrideRia.NumberOfDownloads;
        }

        /// <summary>
        /// Sets the maximum number of downloads for the prideria.
        /// </summary>
        /// <param name="pValue">Whether the maximum number of downloads is checked.</param>
        public void SetMaxDownloadsChecked(bool pValue)
        {
            _vwmPrideRia.MaxDownloadsChecked = pValue;
        }

        /// <summary>
        /// Gets the maximum number of downloads for the prideria.
        /// </summary>
        public bool GetMaxDownloadsChecked()
        {
            return _vwmPrideRia.MaxDownloadsChecked;
        }


        /// <summary>
        /// Sets whether a password is needed to access the prideria.
        /// </summary>
        /// <param name="pValue">Whether password protected is checked.</param>
        public void SetPasswordProtectChecked(bool pValue)
        {
            _vwmPrideRia.PasswordProtectChecked = pValue;
        }

        /// <summary>
        /// Gets whether a password is needed to access the prideria.
        /// </summary>
        public bool GetPasswordProtectChecked()
        {
            return _vwmPrideRia.PasswordProtectChecked;
        }

        /// <summary>
        /// Sets the password that is needed to access the prideria.
        /// </summary>
        /// <param name="pValue">The password.</param>
        public void SetPassword(string pValue)
        {
            _vwmPrideRia.Password = pValue;
        }

        /// <summary>
        /// Gets the password that is needed to access the prideria.
        /// </summary>
        public string GetPassword()
        {
            // The PasswordBox is not bound to the view model, so the typed text is read from the
            // box itself.
            return txtPassword.Password;
        }

        /// <summary>
        /// Sets the maximum number of days that can be available.
        /// </summary>
        /// <param name="pValue">he number of days.</param>
        public void SetMaxDaysAvailable(int pValue)
        {
            _vwmPrideRia.MaxDaysAvailable = pValue;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // No event is raised when no handler is subscribed. The window itself is not closed
            // here.
            if (okClicked != null)
            {
                okClicked();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if( cancelClicked != null )
            {
                cancelClicked();
            }
        }

        /// <summary>
        ///  Adds RecipientsList entries.
        /// </summary>
        /// <param name="pDisplayName">The display name.</param>
        /// <param name="pKeyWords">A collection of keywords to filter the entry in the view.</param>
        public void SetAutoCompleteEntry(string pDisplayName, string[] pKeyWords)
        {
            txtTo.AddItem(pDisplayName, pKeyWords);
        }

        /// <summary>
        ///  Removes RecipientsList entries.
        /// </summary>
        /// <param name="pDisplayName">The display name.</param>
        public void RemoveAutoCompleteEntry(string pDisplayName)
        {
            txtTo.RemoveItem(pDisplayName);
        }

        /// <summary>
        /// Removes all RecipientsList entries.
        /// </summary>
        public void ClearAutoCompleteEntries()
        {
            txtTo.ClearList();
        }

        private void txtNumberOfDownloads_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Non-digit typed input is rejected. Editing keys such as Backspace do not arrive as
            // text input, so they are not affected.
            e.Handled = !IsDigit(e.Text);
        }

        private void txtNumberOfDownloads_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // A paste is refused unless every character is a digit or a control character, for
                // example "12" is accepted and "1a" is refused.
                if (!IsDigit(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Non-text clipboard data is always refused.
                e.CancelCommand();
            }
        }

        private bool IsDigit(string text)
        {
            // An empty string passes this check, so a paste of empty text is allowed.
            return Array.TrueForAll<char>(text.ToCharArray(),
                delegate (char c) { return Char.IsDigit(c) || Char.IsControl(c); });
        }

        public void SetAllowDownload(bool pAllowDownload)
        {
            _vwmPrideRia.AllowDownloadChecked = pAllowDownload;
        }

        public bool GetAllowDownload()
        {
            return _vwmPrideRia.AllowDownloadChecked;
        }

        public void SetAccessType(string pAccessType)
        {
            _vwmPrideRia.AccessType = pAccessType;
        }

        public string GetAccessType()
        {
            return _vwmPrideRia.AccessType;
        }
    }
}
