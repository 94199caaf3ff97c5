/*
 * Shows a modal WPF window that stands in for the Windows Forms message box and returns a Windows
 * Forms DialogResult. The static Show method builds the window, fills in its message, title and
 * icon, and relabels its two buttons for the requested button set. It then maps the window's true,
 * false or null dialog result back to the matching pair of results. The click handlers set
 * DialogResult, which closes the modal window and decides what ShowDialog returns.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using WinForms = System.Windows.Forms;

namespace Dornevio.OfficeAddin.WPFPresentation.Forms
{
    /// <summary>
    /// WPF MessageBox implementation.
    /// </summary>
    public partial class LocalMsgBox : Window
    {
        #region Private Methods
        /// <summary>
        /// Converts a Windows Forms icon choice into a WPF image. Only Hand, Exclamation, Asterisk
        /// and Question map to system icons; any other value, such as None, returns null and leaves
        /// the image empty.
        /// </summary>
        private static ImageSource GetSystemImage(WinForms.MessageBoxIcon icon)
        {
            Icon systemIcon = null;

            switch (icon)
            {
                case WinForms.MessageBoxIcon.Hand:
                    systemIcon = SystemIcons.Error;
                    break;
                case WinForms.MessageBoxIcon.Exclamation:
                    systemIcon = SystemIcons.Exclamation;
                    break;
                case WinForms.MessageBoxIcon.Asterisk:
                    systemIcon = SystemIcons.Information;
                    break;
                case WinForms.MessageBoxIcon.Question:
                    systemIcon = SystemIcons.Question;
                    break;
            }

            if (systemIcon == null)
            {
                return null;
            }

            // Int32Rect.Empty takes the whole icon, and the empty size options keep its native
            // size.
            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                systemIcon.Handle,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            return bitmapSource;
        }
        #endregion

        #region Public Methods
        public LocalMsgBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button, and icon; and returns a result.
        /// </summary>
        public static WinForms.DialogResult Show(
                string message,
                string caption,
                WinForms.MessageBoxButtons buttons,
                WinForms.MessageBoxIcon icon)
        {
            LocalMsgBox localMsgBox = new LocalMsgBox();

            localMsgBox.txbMessage.Text = message;
            localMsgBox.Title = caption;
            localMsgBox.imgIcon.Source = GetSystemImage(icon);

            // These default to OK and Cancel, and only the RetryCancel and YesNo cases replace
            // them.
            WinForms.DialogResult dialogResultOk = WinForms.DialogResult.OK;
            WinForms.DialogResult dialogResultCancel = WinForms.DialogResult.Cancel;

            // Button sets without a case here, such as YesNoCancel, keep the buttons' existing
            // content and the OK/Cancel results.
            switch (buttons)
            {
                case WinForms.MessageBoxButtons.OKCancel:
                    localMsgBox.btnOk.Content = LocalizedStrings.Common_Ok;
                    localMsgBox.btnCancel.Content = LocalizedStrings.Common_Cancel;
                    break;
                case WinForms.MessageBoxButtons.OK:
                    localMsgBox.btnOk.Content = LocalizedStrings.Common_Ok;
                    // With only one button shown, marking it as the cancel button lets Escape
                    // dismiss the dialog as well.
                    localMsgBox.btnOk.IsCancel = true;
                    localMsgBox.btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case WinForms.MessageBoxButtons.RetryCancel:
                    localMsgBox.btnOk.Content = LocalizedStrings.Common_Retry;
                    localMsgBox.btnCancel.Content = LocalizedStrings.Common_Cancel;
                    dialogResultOk = WinForms.DialogResult.Retry;
                    break;
                case WinForms.MessageBoxButtons.YesNo:
                    localMsgBox.btnOk.Content = LocalizedStrings.Common_Yes;
                    localMsgBox.btnCancel.Content = LocalizedStrings.Common_No;
                    dialogResultOk = WinForms.DialogResult.Yes;
                    dialogResultCancel = WinForms.DialogResult.No;
                    break;
            }
           
            bool? result = localMsgBox.ShowDialog();
            // A null or false result, which includes closing the window without a button, maps to
            // the cancel-side value. For example, with YesNo this returns No.
            return (result.HasValue && result.Value) ? dialogResultOk : dialogResultCancel;       
        }
        #endregion

        #region Event Handlers
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, and ShowDialog
            // then returns this value.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion
    }
}
