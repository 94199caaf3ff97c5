using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// State of the ActivateWorkspaces dialog (written for the build from ActivateWorkspaces.xaml.cs, its caller): one row per
    /// workspace, each with its drive letter selector.
    /// </summary>
    public class ActivateWorkspacesViewModel : ViewModel
    {
        private List<string> _lstUnusedDriveLetters;
        private long _lngAvailableDiskSpace = -1;

        private bool _blnActivationAllowed = true;

        /// <summary>
        /// Every workspace starts chosen, so Activate starts enabled.
        /// </summary>
        public bool ActivationAllowed
        {
            get { return _blnActivationAllowed; }
            set { _blnActivationAllowed = value; onPropertyChanged("ActivationAllowed"); }
        }

        public ObservableCollection<ActivateWorkspacesWorkspaceViewModel> Workspaces { get; } = new ObservableCollection<ActivateWorkspacesWorkspaceViewModel>();

        public long AvailableDiskSpace
        {
            get { return _lngAvailableDiskSpace; }
            set { _lngAvailableDiskSpace = value; onPropertyChanged("AvailableDiskSpace"); }
        }

        /// <summary>
        /// A workspace added after the free letters came gets them too.
        /// </summary>
        public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace)
        {
            var vwmWorkspace = new ActivateWorkspacesWorkspaceViewModel(pLabel, pReservedDriveLetter, pFixed, pMessage, pTypeWorkspace, pRequiredDiskSpace);
            if (_lstUnusedDriveLetters != null)
                vwmWorkspace.SetUnusedDriveLetters(_lstUnusedDriveLetters);
            Workspaces.Add(vwmWorkspace);
        }

        public void RemoveWorkspace(string pLabel)
        {
            foreach (var vwmWorkspace in Workspaces.Where(w => w.Label == pLabel).ToList())
            {
                vwmWorkspace.FreeDriveLetter();
                Workspaces.Remove(vwmWorkspace);
            }
        }

        public void SetAvailableDriveLetters(List<string> pDriveLetters)
        {
            _lstUnusedDriveLetters = pDriveLetters;
            foreach (var vwmWorkspace in Workspaces)
                vwmWorkspace.SetUnusedDriveLetters(pDriveLetters);
        }

        public void SetRequiredDiskSpace(string pLabel, long pBytes)
        {
            foreach (var vwmWorkspace in Workspaces.Where(w => w.Label == pLabel))
                vwmWorkspace.RequiredDiskSpace = pBytes;
        }

        /// <summary>
        /// Label to chosen drive letter, for every workspace of the dialog.
        /// </summary>
        public Dictionary<string, string> GetDriveLetters()
        {
            var dicLetters = new Dictionary<string, string>();
            foreach (var vwmWorkspace in Workspaces)
                dicLetters[vwmWorkspace.Label] = vwmWorkspace.DriveLetterSelector.SelectedDriveLetter;
            return dicLetters;
        }

        public void FreeDriveLetters()
        {
            foreach (var vwmWorkspace in Workspaces)
                vwmWorkspace.FreeDriveLetter();
        }
    }
}
