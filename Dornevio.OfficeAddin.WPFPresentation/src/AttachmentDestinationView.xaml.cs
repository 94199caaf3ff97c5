/*
 * Lets the user pick a writable file server and a folder under its root, creating the folder if
 * needed. Callers set the label and folder before showing the window. Window_Loaded fills the
 * server list, filters out read-only servers and applies those presets. After that the getters
 * read back from the controls, not from the stored fields. Browse limits picks to the selected
 * server's root and keeps the path relative to it, and OK closes with true only once that folder
 * exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WinForms = System.Windows.Forms;

using Dornevio.OfficeAddin.WPFPresentation.Forms;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public partial class AttachmentDestinationView : Window
    {
        string _fsName = "";
        string _fsLabel = "";
        string _folderPath = "";

        public AttachmentDestinationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The setter stores a preset that is used only at load; the getter returns the combo's
        /// shown text, which is a server's Label.
        /// </summary>
        public string FileServerLabel
        {
            get
            {
                return cboFileserver.Text;
            }
            set
            {
                _fsLabel = value;
            }
        }

        /// <summary>
        /// Returns the selected server's Name, through the SelectedValuePath set at load, or an
        /// empty string when nothing is selected.
        /// </summary>
        public string FileServerName
        {
            get
            {
                if (cboFileserver.SelectedValue != null)
                    return cboFileserver.SelectedValue.ToString();
                else
                    return string.Empty;
            }
            set
            {
                _fsName = value;
            }
        }

        /// <summary>
        /// Undoes the load-time placeholder: a lone backslash, shown for an empty folder, reads
        /// back as the empty string.
        /// </summary>
        public string FolderPath
        {
            get
            {
                if (txtDirectory.Text == "\\")
                    return "";
                else
                    return txtDirectory.Text;
            }
            set
            {
                _folderPath = value;
            }
        }

        /// <summary>
        /// Read only at load, where it becomes the combo's item source.
        /// </summary>
        public List<Dornevio.DashboardApi.Fileserver> FileServers
        {
            private get;
            set;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (cboFileserver.SelectedValue != null)
            {
                String dir = ((Dornevio.DashboardApi.Fileserver)(cboFileserver.SelectedItem)).Path;
                WinForms.FolderBrowserDialog folderBrowser = new WinForms.FolderBrowserDialog();
                folderBrowser.Description = LocalizedStrings.DestinationView_FolderBrowserDescription;

                try
                {
                    // The test path has a backslash between root and folder but the preset does
                    // not, so it fits only roots that end with a backslash.
                    if (System.IO.Directory.Exists(((Dornevio.DashboardApi.Fileserver)(cboFileserver.SelectedItem)).Path + "\\" + txtDirectory.Text))
                        folderBrowser.SelectedPath = ((Dornevio.DashboardApi.Fileserver)(cboFileserver.SelectedItem)).Path + txtDirectory.Text;
                    else
                        folderBrowser.SelectedPath = ((Dornevio.DashboardApi.Fileserver)(cboFileserver.SelectedItem)).Path;
                }
                catch (Exception Ex)
                {
                    log4net.LogManager.GetLogger(typeof(AttachmentDestinationView)).Error("Error while selecting path", Ex);
                }

                WinForms.DialogResult dialogResult = folderBrowser.ShowDialog();
                if (dialogResult == WinForms.DialogResult.OK)
                {
                    // This is a case-insensitive prefix check against the server root: a root of
                    // D:\Share accepts d:\share\Docs\A, which the line below reduces to Docs\A.
                    if (!folderBrowser.SelectedPath.ToLower().StartsWith(dir.ToLower()))
                    {
                        LocalMsgBox.Show(LocalizedStrings.DestinationView_FolderNotInFS + " : " + cboFileserver.Text, LocalizedStrings.DestinationView_MsgBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }
                    // Removes the selected server's root and the separator after it, so the stored
                    // folder is relative to that root.
                    txtDirectory.Text = folderBrowser.SelectedPath.Substring(dir.Length).TrimStart('\\');
                }
            }
            else
                LocalMsgBox.Show(LocalizedStrings.DestinationView_SelectFileServer, BelnoZo.Branding.Properties.Branding.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Makes sure root\folder exists and creates it if it is missing. On failure it logs, shows
        /// a message and returns false, so the dialog stays open. It casts SelectedItem without a
        /// null check and relies on OK being enabled only while a server is selected.
        /// </summary>
        private bool DestinationExist()
        {
            String dir = ((Dornevio.DashboardApi.Fileserver)(cboFileserver.SelectedItem)).Path;
            if (System.IO.Directory.Exists(dir + "\\" + txtDirectory.Text))
                return true;
            else
            {
                try
                {
                    System.IO.Directory.CreateDirectory(dir + "\\" + txtDirectory.Text);
                    return true;
                }
                catch (Exception Ex)
                {
                    log4net.LogManager.GetLogger(typeof(AttachmentDestinationView)).Error("Error while creating destination directory", Ex);
                    LocalMsgBox.Show(LocalizedStrings.DestinationView_FolderCreationErr, BelnoZo.Branding.Properties.Branding.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window closes with true only once the folder exists or has just been created.
            if (DestinationExist())
                this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btnBrowse.IsEnabled = false;
            // This is assigned at load, so FileServers must be set before ShowDialog.
            cboFileserver.ItemsSource = FileServers;
            cboFileserver.DisplayMemberPath = "Label";
            cboFileserver.SelectedValuePath = "Name";
            // The filter sits on the list's default view, so read-only servers drop out of the
            // combo and out of Items.Count below.
            ICollectionView cv = CollectionViewSource.GetDefaultView(cboFileserver.ItemsSource);
            cv.Filter += FilterPredicate;

            if (cboFileserver.Items.Count > 0)
            {
                cboFileserver.SelectedIndex = 0;
                btnBrowse.IsEnabled = true;
            }
            // Applied after the first writable server is selected, so that server is the starting
            // choice before the preset label text is set.
            cboFileserver.Text = _fsLabel;
            btnOk.IsEnabled = (cboFileserver.SelectedIndex == -1) ? false : true;
            txtDirectory.Text = _folderPath;
            // A blank or whitespace-only folder shows as a single backslash, which FolderPath
            // turns back into an empty string.
            if (_folderPath.Trim().Length == 0)
                txtDirectory.Text = "\\";
        }

        private bool FilterPredicate(Object value)
        {
            // Keeps only the servers whose ReadOnly flag is false.
            return !((Dornevio.DashboardApi.Fileserver)(value)).ReadOnly;
        }

        private void cboFileserver_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK stays available only while a server is selected.
            btnOk.IsEnabled = (cboFileserver.SelectedIndex == -1) ? false : true;
        }
    }
}
