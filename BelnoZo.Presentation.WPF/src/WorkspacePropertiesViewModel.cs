/*
 * Holds the dialog's editable values as properties that raise PropertyChanged on every set, even
 * when the value does not change. The drive letter properties do not store anything here: they
 * read and write an inner selector view model, so the dialog and the selector share one state.
 * SetUnusedDriveLetters builds the selector's list and puts the workspace's own letter in front
 * when the machine's list lacks it, so the current letter stays selectable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// State of the WorkspaceProperties dialog (written for the build from WorkspaceProperties.xaml(.cs), its
    /// callers). The drive letter goes through a DriveLetterSelectorViewModel.
    /// </summary>
    public class WorkspacePropertiesViewModel : ViewModel
    {
        /// <summary>
        /// Created once and never replaced, so DriveLetterSelector always returns the same instance
        /// that the letter properties below forward to.
        /// </summary>
        private readonly DriveLetterSelectorViewModel _vwmSelector = new DriveLetterSelectorViewModel(true, false, null);
        private bool _blnIsDirectory, _blnEnableResize, _blnEnableCompact, _blnDirectServerLink, _blnAutoLogon;
        private int _intNewDiskSize, _intSyncInterval;
        private string _strUserName, _strDataLocation, _strFileserverLabel;

        public bool IsDirectory { get { return _blnIsDirectory; } set { _blnIsDirectory = value; onPropertyChanged("IsDirectory"); } }

        public bool EnableResize { get { return _blnEnableResize; } set { _blnEnableResize = value; onPropertyChanged("EnableResize"); } }

        public bool EnableCompact { get { return _blnEnableCompact; } set { _blnEnableCompact = value; onPropertyChanged("EnableCompact"); } }

        public bool DirectServerLink { get { return _blnDirectServerLink; } set { _blnDirectServerLink = value; onPropertyChanged("DirectServerLink"); } }

        public bool AutoLogon { get { return _blnAutoLogon; } set { _blnAutoLogon = value; onPropertyChanged("AutoLogon"); } }

        public int NewDiskSize { get { return _intNewDiskSize; } set { _intNewDiskSize = value; onPropertyChanged("NewDiskSize"); } }

        public int SyncInterval { get { return _intSyncInterval; } set { _intSyncInterval = value; onPropertyChanged("SyncInterval"); } }

        public string UserName { get { return _strUserName; } set { _strUserName = value; onPropertyChanged("UserName"); } }

        public string DataLocation { get { return _strDataLocation; } set { _strDataLocation = value; onPropertyChanged("DataLocation"); } }

        public string FileserverLabel { get { return _strFileserverLabel; } set { _strFileserverLabel = value; onPropertyChanged("FileserverLabel"); } }

        /// <summary>
        /// The letter the workspace holds already; it is offered although the machine reports it in use.
        /// </summary>
        public string ReservedDriveLetter { get; set; }

        public DriveLetterSelectorViewModel DriveLetterSelector => _vwmSelector;

        public string SelectedDriveLetter
        {
            get { return _vwmSelector.SelectedDriveLetter; }
            // Setting this changes the selector and raises this class's event; a change made on
            // the selector directly raises nothing from this class.
            set { _vwmSelector.SelectedDriveLetter = value; onPropertyChanged("SelectedDriveLetter"); }
        }

        public bool DriveLetterIsFixed
        {
            get { return _vwmSelector.IsFixed; }
            // Works the same way as SelectedDriveLetter, with the value stored in the selector.
            set { _vwmSelector.IsFixed = value; onPropertyChanged("DriveLetterIsFixed"); }
        }

        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            // The given letters are wrapped in a new collection, so later changes to the caller's
            // list do not reach the selector.
            var ocLetters = new ObservableCollection<string>(pDriveLetters);
            // E.g. machine letters F, G, H with reserved E give E, F, G, H; with reserved G the
            // list stays as it is; an empty or null reserved letter adds nothing.
            if (!string.IsNullOrEmpty(ReservedDriveLetter) && !ocLetters.Contains(ReservedDriveLetter))
                ocLetters.Insert(0, ReservedDriveLetter);
            // The selector gets a whole new collection on each call rather than an edited one.
            _vwmSelector.UnusedDriveLetters = ocLetters;
        }

        public void FreeDriveLetters()
        {
            // Only passes the call on to the selector; this class raises no change event here.
            _vwmSelector.FreeDriveLetter();
        }
    }
}
