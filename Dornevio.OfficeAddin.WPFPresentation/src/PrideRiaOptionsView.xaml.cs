/*
 * Modal dialog that shows a link's options, either with a destination chooser or with a file
 * label, and writes the accepted values into the OptionsModel it was handed. GetPrideRiaOptions
 * fills the controls from that model and blocks in ShowDialog. On OK, the handler checks the
 * destination when one was asked for, then the days value, then updates the model in place, raises
 * LinkOptionSave and closes with a true result. The checkbox handlers enable the days and download
 * inputs only while their options are on and keep the warning label in step. Whether the download
 * text parses decides whether OK is enabled.
 */
using log4net;
using Dornevio.DashboardApi;
using Dornevio.OfficeAddin.WPFPresentation.Forms;
using BelnoZo.Branding.Properties;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public partial class PrideRiaOptionsView: Window, IPrideRiaOptionsView
    {
        private delegate void SetDestinationDelegate(IDashboardApiResponse response);
        private OptionsModel model;
        /// <summary>
        /// Remembered from GetPrideRiaOptions so that OK knows whether to check, and if needed
        /// create, the destination folder.
        /// </summary>
        private bool getDestinationPath = false;

        public PrideRiaOptionsView()
        {
            InitializeComponent();
            // The extra options start hidden. Window_Loaded opens them when the Change button is
            // hidden.
            grdMoreOptions.Visibility = Visibility.Collapsed;
            // Offers day choices 1 to 100 as strings. OK parses cboDays.Text with TryParse and
            // does not check this range.
            for (int i = 1; i <= 100; i++)
                cboDays.Items.Add(i.ToString());
        }

        public event LinkOptionSaveEventHandler LinkOptionSave;
        protected virtual void OnLinkOptionSave(LinkOptionSaveEventArgs args)
        {
            // With no subscriber the save still takes effect, because the view edits the model in
            // place.
            if (LinkOptionSave != null)
                LinkOptionSave(this, args);
        }

        public bool GetPrideRiaOptions(OptionsModel model, bool getDestinationPath, bool multipleFilesSelected, string singleFileName)
        {
            // Keeps the caller's instance, not a copy, so OK and Change write straight into it.
            this.model = model;
            this.getDestinationPath = getDestinationPath;
            // With no destination to pick, Change is hidden and the label shows either a message
            // for several files or the single file name.
            if (getDestinationPath == false)
            {
                btnChange.Visibility = Visibility.Collapsed;
                if (multipleFilesSelected == true)
                {
                    lblFileDestination.Content = LocalizedStrings.PrideRiaOptionsView_lblMultipleFilesSelected;
                    lblFileDestinationValue.Visibility = Visibility.Collapsed;
                    // Only the top margin changes, to 30; ShowMoreOptions later copies that top
                    // margin to chkAskAlways.
                    grdMoreOptions.Margin = new Thickness(grdMoreOptions.Margin.Left, 30, grdMoreOptions.Margin.Right, grdMoreOptions.Margin.Bottom);
                }
                else
                {
                    lblFileDestination.Content = LocalizedStrings.PrideRiaOptionsView_lblFileLocation;
                    lblFileDestinationValue.Content = singleFileName;
                }

            }
            else if (!string.IsNullOrEmpty(model.FileServerLabel))
                lblFileDestinationValue.Content = model.FileServerLabel + "\\" + model.DestinationFolderPath;

            // More Options
            chkNotifyOnAccess.IsChecked = model.IsNotifiedOnAccess;
            chkExpireLink.IsChecked = model.IsLinkExpires;
            chkMaxDownloads.IsChecked = model.IsRestrictNumberOfDownloads;
            chkPassword.IsChecked = model.IsPasswordProtected;
            cboDays.Text = model.ExpiryDays.ToString();
            // The days box and the download box are each enabled only while their option is on.
            cboDays.IsEnabled = model.IsLinkExpires;
            txtMaxDownloads.Text = model.MaxDownloadsAllowed.ToString();
            txtMaxDownloads.IsEnabled = model.IsRestrictNumberOfDownloads;

            chkAskAlways.IsChecked = model.IsAskSettingsAlways;

            // Sets the warning once for the starting checkbox states; after that it follows the
            // expiry and password handlers.
            ShowWarning();

            // Blocks until DialogResult is set or the window closes; only the path through OK
            // returns true.
            var res = ShowDialog();
            return (res.HasValue && res.Value == true);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Runs before the days check, so a missing folder may already have been created when
            // the days check then keeps the dialog open.
            if (getDestinationPath && !DestinationExist())
                return;
            
            // A days entry that is not a number keeps the dialog open and the model untouched
            // while the link expires; without expiry the stored days are kept.
            int days;
            if (!Int32.TryParse(cboDays.Text, out days))
            {
                if (chkExpireLink.IsChecked.Value)
                {
                    cboDays.Focus();
                    return;
                }
                days = model.ExpiryDays;
            }

            model.IsNotifiedOnAccess = chkNotifyOnAccess.IsChecked.Value;
            model.IsLinkExpires = chkExpireLink.IsChecked.Value;
            model.IsRestrictNumberOfDownloads = chkMaxDownloads.IsChecked.Value;
            model.IsPasswordProtected = chkPassword.IsChecked.Value;
            // The days were checked above. The downloads box is guarded because OK is
            // disabled while its text fails TryParse.
            model.ExpiryDays = days;
            model.MaxDownloadsAllowed = Int32.Parse(txtMaxDownloads.Text);
            model.IsAskSettingsAlways = chkAskAlways.IsChecked.Value;

            // Raised before DialogResult is set, so handlers run while the dialog is still open.
            OnLinkOptionSave(new LinkOptionSaveEventArgs(model));
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Succeeds only if the selected server exists, is not read-only, and its folder exists or
        /// can be created. Each failure shows an error and returns false, which keeps the dialog
        /// open.
        /// </summary>
        private bool DestinationExist()
        {
            // Matches on Name against FileServerName, not on the label, and List.Find takes the
            // first match.
            Fileserver fs = model.Fileservers.Find(tempFs => tempFs.Name == model.FileServerName);
            if (fs == null || fs.ReadOnly)
            {
                LocalMsgBox.Show(LocalizedStrings.PrideRiaOptionsView_FileServerInvalid, Branding.AppDisplayName,
                                 System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            // check if the folder already exists
            string folderPath = fs.Path + "\\" + model.DestinationFolderPath;
            if (Directory.Exists(folderPath))
                return true;

            try
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(folderPath);
            }
            catch (Exception ex)
            {
                // The exception goes only to the log; the user sees the generic localized message.
                ILog log = LogManager.GetLogger(typeof(PrideRiaOptionsView));
                log.Error("Error while creating destinatio directory", ex);
                LocalMsgBox.Show(LocalizedStrings.PrideRiaOptionsView_FolderCreationErr, Branding.AppDisplayName,
                                 System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the model untouched here, though a destination picked through Change has
            // already been written into it.
            DialogResult = false;
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            // Opens the destination picker seeded from the model. An accepted choice updates the
            // label and the model at once, not when OK is pressed.
            AttachmentDestinationView dialog = new AttachmentDestinationView();
            dialog.FileServers = model.Fileservers;
            dialog.FileServerLabel = model.FileServerLabel;
            dialog.FileServerName = model.FileServerName;
            dialog.FolderPath = model.DestinationFolderPath;
            var res = dialog.ShowDialog();
            if (res.HasValue && res.Value == true)
            {
                lblFileDestinationValue.Content = dialog.FileServerLabel + "\\" + dialog.FolderPath;
                model.FileServerName = dialog.FileServerName;
                model.FileServerLabel = dialog.FileServerLabel;
                model.DestinationFolderPath = dialog.FolderPath;
            }
        }

        private void chkExpireLink_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Only enables or disables the days box; its text is kept for when expiry is turned
            // back on.
            cboDays.IsEnabled = (bool)chkExpireLink.IsChecked;
            ShowWarning();
        }

        private void chkMaxDownloads_CheckedChanged(object sender, RoutedEventArgs e)
        {
            txtMaxDownloads.IsEnabled = (bool)chkMaxDownloads.IsChecked;
            // Replaces an unparsable download count with the stored one, which fires TextChanged
            // and re-enables OK. For example, text "abc" with a stored 5 becomes "5".
            if (!IsMaxDownloadValid())
            {
                txtMaxDownloads.Text = model.MaxDownloadsAllowed.ToString();
            }
        }

        private void ShowWarning()
        {
            // Shows the warning only when both expiry and password are off. A null checkbox state
            // does not equal false, so it hides the warning.
            if (chkExpireLink.IsChecked == false && chkPassword.IsChecked == false)
                lblWarning.Visibility = Visibility.Visible;
            else
                lblWarning.Visibility = Visibility.Collapsed;
        }

        private void chkPassword_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ShowWarning();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Change is hidden exactly when no destination is asked for, so in that mode the extra
            // options open on load.
            if (btnChange.Visibility == Visibility.Collapsed)
                ShowMoreOptions(true);
        }

        private void ShowMoreOptions(bool show)
        {
            if (show)
            {
                grdMoreOptions.Visibility = Visibility.Visible;
                btnMoreOptions.Content = LocalizedStrings.PrideRiaOptionsView_btnLessOptions;
                // Both images live in the button's template, so both names must exist there;
                // otherwise the casts yield null and the visibility line throws.
                Image imgLess = (Image)btnMoreOptions.Template.FindName("imgLess", btnMoreOptions);
                Image imgMore = (Image)btnMoreOptions.Template.FindName("imgMore", btnMoreOptions);
                imgLess.Visibility = Visibility.Visible; imgMore.Visibility = Visibility.Collapsed;
            }
            else
            {
                grdMoreOptions.Visibility = Visibility.Collapsed;
                btnMoreOptions.Content = LocalizedStrings.PrideRiaOptionsView_btnMoreOptions;
                Image imgLess = (Image)btnMoreOptions.Template.FindName("imgLess", btnMoreOptions);
                Image imgMore = (Image)btnMoreOptions.Template.FindName("imgMore", btnMoreOptions);
                imgLess.Visibility = Visibility.Collapsed; imgMore.Visibility = Visibility.Visible;
            }
            // Aligns chkAskAlways with the top margin of the options grid, for example 30 when
            // several files are selected.
            chkAskAlways.Margin = new Thickness(chkAskAlways.Margin.Left, grdMoreOptions.Margin.Top, chkAskAlways.Margin.Right, chkAskAlways.Margin.Bottom);
        }

        private void btnMoreOptions_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the grid: a collapsed grid opens and a visible one closes.
            ShowMoreOptions(grdMoreOptions.Visibility == Visibility.Collapsed);
        }
        private bool IsMaxDownloadValid()
        {
            int max;
            // Any Int32 passes, including 0 and negative numbers; empty text or a value beyond the
            // Int32 range fails.
            return Int32.TryParse(txtMaxDownloads.Text, out max);
        }

        private void txtMaxDownloads_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Checked even while the download limit is off, so invalid text there still disables
            // OK.
            if (IsMaxDownloadValid())
            {
                // Hidden, unlike Collapsed, keeps the error label's layout space, so the other
                // controls do not shift.
                lblMaximumDownloadError.Visibility = Visibility.Hidden;
                btnOk.IsEnabled = true;
            }
            else
            {
                lblMaximumDownloadError.Visibility = Visibility.Visible;
                btnOk.IsEnabled = false;
            }
        }
    }
}
