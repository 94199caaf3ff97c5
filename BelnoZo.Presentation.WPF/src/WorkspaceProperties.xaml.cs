/*
 * Code-behind for a workspace settings dialog that keeps its state in a
 * WorkspacePropertiesViewModel set as DataContext. It exposes that state to the
 * IWorkspaceProperties caller through pass-through properties and get/set methods. Most buttons
 * only raise parameterless events, and the subscriber does the OK, cancel, synchronize, resize,
 * compact or reindex work. Only the data-location button is handled here: it opens a folder
 * browser and writes the validated result back to the view model. When the window's closed event
 * fires, the view model is told to free its drive letters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using BelnoZo.Presentation.Interfaces;

using PathHelper = IO.Path.PathHelper;
using LocalizedStrings = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings;
using BelnoZo.Branding;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for WorkspaceProperties.xaml
    /// </summary>
    public partial class WorkspaceProperties : BaseWindow, IWorkspaceProperties
    {
        #region Private Members

        /// <summary>
        /// View Model
        /// </summary>
        private WorkspacePropertiesViewModel _vwmWorkspaceProperties;

        #endregion

        /// <summary>
        /// workspaceProperties Constructor
        /// </summary>
        public WorkspaceProperties()
        {
            // The view model must exist before the closed handler can reach it and before
            // DataContext is set. DataContext is assigned ahead of InitializeComponent, so
            // bindings created from the XAML already find it.
            _vwmWorkspaceProperties = new WorkspacePropertiesViewModel();
            closed += WorkspaceProperties_closed;
            DataContext = _vwmWorkspaceProperties;
            InitializeComponent();
        }

        #region Private Methods

        /// <summary>
        /// Free the drive letters once the dialog has been closed
        /// </summary>
        /// <param name="sender">Window</param>
        void WorkspaceProperties_closed(IForm sender)
        {
            // The drive letter release lives in the view model, so this handler only forwards to
            // it each time BaseWindow raises closed.
            _vwmWorkspaceProperties.FreeDriveLetters();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Ok clicked event 
        /// </summary>
        public event ClickEventHandler okClicked;

        /// <summary>
        /// Cancel clicked event 
        /// </summary>
        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Synchronize clicked event 
        /// </summary>
        public event ClickEventHandler synchronizeClicked;

        /// <summary>
        /// Resize clicked event 
        /// </summary>
        public event ClickEventHandler resizeClicked;

        /// <summary>
        /// Compact clicked event 
        /// </summary>
        public event ClickEventHandler compactClicked;

        /// <summary>
        /// Reindex clicked event 
        /// </summary>
        public event ClickEventHandler reindexClicked;

        /// <summary>
        /// Besides being forwarded to the view model, this flag decides how browseForDataLocation
        /// treats a chosen folder. When true, the folder becomes the data location itself. When
        /// false, the folder receives the existing file name.
        /// </summary>
        public bool IsDirectory
        {
            get { return _vwmWorkspaceProperties.IsDirectory; }
            set { _vwmWorkspaceProperties.IsDirectory = value; }
        }

        public bool EnableResize
        {
            get { return _vwmWorkspaceProperties.EnableResize; }
            set { _vwmWorkspaceProperties.EnableResize = value; }
        }

        public bool EnableCompact
        {
            get { return _vwmWorkspaceProperties.EnableCompact; }
            set { _vwmWorkspaceProperties.EnableCompact = value; }
        }

        /// <summary>
        /// Forwarded unchanged, with no range check at this level, so any size the caller supplies
        /// reaches the view model as is.
        /// </summary>
        public int NewDiskSize
        {
            get { return _vwmWorkspaceProperties.NewDiskSize; }
            set { _vwmWorkspaceProperties.NewDiskSize = value; }
        }

        public void setUserName(string pValue)
        {
            _vwmWorkspaceProperties.UserName = pValue;
        }

        public void setDataLocation(string pValue)
        {
            _vwmWorkspaceProperties.DataLocation = pValue;
        }

        /// <summary>
        /// This can differ from what setDataLocation wrote, because the browse button replaces
        /// DataLocation with the user's choice.
        /// </summary>
        public string getDataLocation()
        {
            return _vwmWorkspaceProperties.DataLocation;
        }

        public void setFileserverLabel(string pValue)
        {
            _vwmWorkspaceProperties.FileserverLabel = pValue;
        }

        public void setDirectServerLink(bool pValue)
        {
            _vwmWorkspaceProperties.DirectServerLink = pValue;
        }

        public void setAutoLogon(bool pValue)
        {
            _vwmWorkspaceProperties.AutoLogon = pValue;
        }

        /// <summary>
        /// Reads the same AutoLogon value that setAutoLogon writes, so that setter and this getter
        /// form a pair despite their different names.
        /// </summary>
        public bool getAutoConnect()
        {
            return _vwmWorkspaceProperties.AutoLogon;
        }

        public void setSyncInterval(int pValue)
        {
            _vwmWorkspaceProperties.SyncInterval = pValue;
        }

        public int getSyncInterval()
        {
            return _vwmWorkspaceProperties.SyncInterval;
        }

        public void SetUnusedDriveLetters(List<string> pValue)
        {
            _vwmWorkspaceProperties.SetUnusedDriveLetters(pValue);
        }

        /// <summary>
        /// The letter and its fixed flag are written together, in that order, on each call.
        /// </summary>
        public void setSelectedDriveLetter(string pValue, bool pFixed)
        {
            _vwmWorkspaceProperties.SelectedDriveLetter = pValue;
            _vwmWorkspaceProperties.DriveLetterIsFixed = pFixed;
        }

        public string getSelectedDriveLetter()
        {
            return _vwmWorkspaceProperties.SelectedDriveLetter;
        }

        public void SetReservedDriveLetter(string pLetter)
        {
            _vwmWorkspaceProperties.ReservedDriveLetter = pLetter;
        }

        #endregion

        #region Events

        private void btnChangeDataLocation_Click(object sender, RoutedEventArgs e)
        {
            // browseForDataLocation returns the current DataLocation on cancel or when a choice is
            // rejected, so in those cases this assignment leaves the value as it was.
            _vwmWorkspaceProperties.DataLocation = this.browseForDataLocation();
        }

        /// <summary>
        /// Each button handler here only raises its event when a handler is attached; nothing else
        /// happens in this window when no one subscribes.
        /// </summary>
        private void btnSynchronize_Click(object sender, RoutedEventArgs e)
        {
            if (synchronizeClicked != null)
                synchronizeClicked();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (okClicked != null)
                okClicked();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
                cancelClicked();
        }

        private void btnResize_Click(object sender, RoutedEventArgs e)
        {
            if (resizeClicked != null)
                resizeClicked();
        }

        private void btnCompact_Click(object sender, RoutedEventArgs e)
        {
            if (compactClicked != null)
                compactClicked();
        }

        private void btnCreindex_Click(object sender, RoutedEventArgs e)
        {
            if (reindexClicked != null)
                reindexClicked();
        }

        #endregion

        #region Helper
        /// <summary>
        /// Opens a folder browser at the folder of the current DataLocation and returns the new
        /// location. The current DataLocation comes back unchanged when the user cancels or a
        /// chosen directory is rejected.
        /// </summary>
        private string browseForDataLocation()
        {
            // Example: D:\Data\ws.img gives the directory D:\Data and the file name ws.img. A root
            // path such as C:\ gives a null directory, which the check below skips, so the browser
            // opens without a preselection.
            string strCurrentDirectoryLocation = Path.GetDirectoryName(_vwmWorkspaceProperties.DataLocation);
            string strCurrentFileName = Path.GetFileName(_vwmWorkspaceProperties.DataLocation);

            //Diese Zeile nur wegen "FolderBrowserDialog", alternativ kann man auch OpenFileDialog benutzen.
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            if (strCurrentDirectoryLocation != null)
            {
                //Diese Zeile stellt den aktuellen Ordner im Dialog als Selected dar.
                folderBrowserDialog.SelectedPath = strCurrentDirectoryLocation;
            }

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strSelectedDirectory = folderBrowserDialog.SelectedPath;

                // A trailing separator is added so the file name can be appended directly. A root
                // choice such as E:\ already ends with one and is left as it is.
                if (!strSelectedDirectory.EndsWith(@"\"))
                    strSelectedDirectory = strSelectedDirectory + @"\";
                // File mode example: choosing E:\New with DataLocation D:\Data\ws.img yields
                // E:\New\ plus ws.img, giving E:\New\ws.img, and no directory checks apply.
                if (IsDirectory)
                {
                    // An unsyncable folder is refused with an error box, and the old location is
                    // kept.
                    if (!PathHelper.IsSyncableDirectory(new DirectoryInfo(strSelectedDirectory)))
                    {
                        System.Windows.MessageBox.Show(LocalizedStrings.WorkspaceProperties_PU_Invalid_Dir,
                                                       BrandSettings.AppDisplayName, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                        return _vwmWorkspaceProperties.DataLocation;
                    }

                    // Any file or subfolder counts as content. The Yes/No prompt defaults to No,
                    // and answering No falls through to the final return of the old location.
                    if (Directory.EnumerateFileSystemEntries(strSelectedDirectory).Any())
                    {
                        string strMessageDescription = LocalizedStrings.WorkspaceProperties_PU_Dir_Not_Empty_Header;
                        string strMessageText = string.Format(LocalizedStrings.WorkspaceProperties_PU_Dir_Not_Empty_Text, BrandSettings.WebAppName);
                        var resultMessageBox = System.Windows.MessageBox.Show(strMessageDescription + "\r\n" + strMessageText,
                                                        BrandSettings.AppDisplayName, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);

                        // An accepted directory drops the trailing separator added above. For
                        // example, E:\New\ is passed through
                        // EnsurePathDoesNotEndsWithDirectorySeparator before it is returned.
                        if (resultMessageBox == MessageBoxResult.Yes)
                            return PathHelper.EnsurePathDoesNotEndsWithDirectorySeparator(strSelectedDirectory);
                    }
                    else
                        return PathHelper.EnsurePathDoesNotEndsWithDirectorySeparator(strSelectedDirectory);
                }
                else
                    return strSelectedDirectory + strCurrentFileName;
            }
            // Reached on cancel and when the user declines a non-empty directory.
            return _vwmWorkspaceProperties.DataLocation;

        }
        #endregion

        /// <summary>
        /// Interface implementation: Close method
        /// </summary>
        void IForm.Close()
        {
            // The explicit IForm members route to the Window's own Close and Show, so callers
            // holding only the interface still drive the real window.
            base.Close();
        }

        /// <summary>
        /// Interface implementation: Show method
        /// </summary>
        void IForm.Show()
        {
            base.Show();
        }
    }
}
