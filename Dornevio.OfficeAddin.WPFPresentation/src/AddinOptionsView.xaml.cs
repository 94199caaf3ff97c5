/*
 * Runs the modal options dialog over a model handed in by the caller and edits that object in
 * place. ShowOptions copies the model into the controls and blocks. Checkbox and text handlers
 * keep the dependent controls, the warning label and the OK button in step while the user edits.
 * The Change button opens the destination dialog and writes its choice into the model at once. OK
 * checks the days, writes the remaining fields back, raises AddinOptionSave with the model and
 * closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Dornevio.DashboardApi;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public partial class AddinOptionsView : Window, IAddinOptionsView
    {
        OptionsModel model;
        List<Dornevio.DashboardApi.Fileserver> fileServers;

        public AddinOptionsView()
        {
            InitializeComponent();

            // Fills both lists with the strings 1 to 100, so any picked item parses; typed text is
            // checked later.
            for (int i = 1; i <= 100; i++)
            {
                cboMB.Items.Add(i.ToString());
                cboDays.Items.Add(i.ToString());
            }
        }

        private void ShowWarning()
        {
            // A null bool? negates to null, which is not true, so the warning shows only when both
            // boxes are definitely unchecked; the window then grows by 20 to fit the label.
            if (!chkExpireLink.IsChecked == true && !chkPassword.IsChecked == true)
            {
                lblWarning.Visibility = Visibility.Visible;
                this.Height = 446 + 20;
            }
            else
            {
                lblWarning.Visibility = Visibility.Collapsed;
                this.Height = 446;
            }
        }

        /// <summary>
        /// Any text that int.TryParse accepts counts as valid, so "0" and "-3" pass, while "",
        /// "1.5" or a number beyond int range fail; this check gates OK.
        /// </summary>
        private bool IsMaxDownloadValid()
        {
            int result;
            return int.TryParse(txtMaxDownloads.Text, out result);
        }

        public event AddinOptionSaveEventHandler AddinOptionSave;

        protected virtual void OnOptionSave(AddinOptionSaveEventArgs args)
        {
            if (AddinOptionSave != null)
                AddinOptionSave(this, args);
        }

        /// <summary>
        /// This is write-only; the list is kept so that btnChange_Click can hand it to the
        /// destination dialog.
        /// </summary>
        public List<Fileserver> Fileservers
        {
            set
            {
                fileServers = value;
            }
        }



        public bool ShowOptions(OptionsModel model)
        {
            // Keeps the caller's object, so every later write, including those from the Change
            // button, lands in it directly.
            this.model = model;

            // An Option outside these four values leaves the radio buttons as the layout set them.
            if (model.Option == ReplaceOption.Always)
                rdoAlways.IsChecked = true;
            else if (model.Option == ReplaceOption.AlwaysAsk)
                rdoAlwaysAsk.IsChecked = true;
            else if (model.Option == ReplaceOption.ForSize)
                rdoForSize.IsChecked = true;
            else if (model.Option == ReplaceOption.Never)
                rdoNever.IsChecked = true;

            cboMB.Text = model.MinFileSize.ToString();
            cboMB.IsEnabled = (bool)rdoForSize.IsChecked;
            // Without a file server label there is no destination, so OK stays disabled until a
            // destination is chosen.
            if (!String.IsNullOrEmpty(model.FileServerLabel))
                txtFileDestination.Content = model.FileServerLabel + "\\" + model.DestinationFolderPath;
            else
                btnOk.IsEnabled = false;

            chkNotifyOnAccess.IsChecked = model.IsNotifiedOnAccess;
            chkExpireLink.IsChecked = model.IsLinkExpires;

            chkMaxDownloads.IsChecked = model.IsRestrictNumberOfDownloads;
            chkPassword.IsChecked = model.IsPasswordProtected;

            cboDays.Text = model.ExpiryDays.ToString();
            cboDays.IsEnabled = model.IsLinkExpires;
            // Setting this text can run txtMaxDownloads_TextChanged, which then sets OK from both
            // the number and the label.
            txtMaxDownloads.Text = model.MaxDownloadsAllowed.ToString();
            txtMaxDownloads.IsEnabled = model.IsRestrictNumberOfDownloads;
            chkAlwaysAsk.IsChecked = model.IsAskSettingsAlways;
            ShowWarning();
            // Blocks until a handler sets DialogResult or the window closes; only OK yields true,
            // so any other close returns false.
            bool? o = this.ShowDialog();
            return (o == true);
        }

        private void rdoForSize_CheckedChanged(object sender, RoutedEventArgs e)
        {
            cboMB.IsEnabled = (bool)rdoForSize.IsChecked;
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            AttachmentDestinationView frm = new AttachmentDestinationView();
            frm.FileServers = fileServers;
            frm.FileServerLabel = model.FileServerLabel;
            frm.FolderPath = model.DestinationFolderPath;

            bool? result = frm.ShowDialog();

            if ((bool)result)
            {
                txtFileDestination.Content = frm.FileServerLabel + "\\" + frm.FolderPath;
                // These writes reach the shared model immediately, not when OK is pressed.
                model.FileServerName = frm.FileServerName;
                model.FileServerLabel = frm.FileServerLabel;
                model.DestinationFolderPath = frm.FolderPath;
                // A new destination re-enables OK only while the max downloads text is also a
                // valid number.
                btnOk.IsEnabled = IsMaxDownloadValid() && !String.IsNullOrEmpty(model.FileServerLabel);
            }
        }

        private void chkExpireLink_CheckedChanged(object sender, RoutedEventArgs e)
        {
            cboDays.IsEnabled = (bool)chkExpireLink.IsChecked;
            ShowWarning();
        }

        private void chkMaxDownloads_CheckedChanged(object sender, RoutedEventArgs e)
        {
            txtMaxDownloads.IsEnabled = (bool)chkMaxDownloads.IsChecked;
            // Invalid text is replaced by the stored value (for example "abc" goes back to "10"),
            // which also clears the error through TextChanged.
            if (!IsMaxDownloadValid())
                txtMaxDownloads.Text = model.MaxDownloadsAllowed.ToString();
        }

        private void chkPassword_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ShowWarning();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A days entry that is not a number keeps the dialog open while the link expires;
            // without expiry the stored days are kept.
            int days;
            if (!int.TryParse(cboDays.Text, out days))
            {
                if ((bool)chkExpireLink.IsChecked)
                {
                    cboDays.Focus();
                    return;
                }
                days = model.ExpiryDays;
            }

            // If no radio button is checked, model.Option stays as it was.
            if ((bool)rdoAlways.IsChecked)
                model.Option = ReplaceOption.Always;
            else if ((bool)rdoAlwaysAsk.IsChecked)
                model.Option = ReplaceOption.AlwaysAsk;
            else if ((bool)rdoForSize.IsChecked)
                model.Option = ReplaceOption.ForSize;
            else if ((bool)rdoNever.IsChecked)
                model.Option = ReplaceOption.Never;

            // int.Parse throws on non-numeric text; these two fields rely on the list items and
            // the text check having left digits.
            model.MinFileSize = int.Parse(cboMB.Text);
            model.IsNotifiedOnAccess = (bool)chkNotifyOnAccess.IsChecked;
            model.IsLinkExpires = (bool)chkExpireLink.IsChecked;
            model.IsRestrictNumberOfDownloads = (bool)chkMaxDownloads.IsChecked;
            model.IsPasswordProtected = (bool)chkPassword.IsChecked;
            model.ExpiryDays = days;
            model.MaxDownloadsAllowed = int.Parse(txtMaxDownloads.Text);
            model.IsAskSettingsAlways = (bool)chkAlwaysAsk.IsChecked;

            // The event is raised before DialogResult closes the window, so the controller's
            // handler runs while the dialog is still open.
            OnOptionSave(new AddinOptionSaveEventArgs(model));

            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog so that ShowOptions returns false; the fields that OK would write
            // keep their loaded values.
            this.DialogResult = false;
        }

        private void txtMaxDownloads_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Validity controls OK in both directions, but OK stays disabled while there is no
            // destination.
            if (IsMaxDownloadValid())
            {
                lblMaximumDownloadError.Visibility = Visibility.Hidden;
                // model is null if the text changes before ShowOptions assigns it; OK then depends
                // on the number alone.
                btnOk.IsEnabled = model == null || !String.IsNullOrEmpty(model.FileServerLabel);
            }
            else
            {
                lblMaximumDownloadError.Visibility = Visibility.Visible;
                btnOk.IsEnabled = false;
            }
        }
    }
}
