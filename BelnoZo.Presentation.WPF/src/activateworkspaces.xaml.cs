/*
 * Presents a window for choosing which workspaces to activate and passes every piece of state to
 * one ActivateWorkspacesViewModel. Callers fill it through AddWorkspace, SetUnusedDriveLetters and
 * the disk-space setters, then listen for activateClicked or cancelClicked. Activation sends the
 * view model's current drive-letter dictionary to subscribers, and closing the window calls
 * FreeDriveLetters.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Lógica de interacción para ActivateWorkspaces.xaml
    /// </summary>
    public partial class ActivateWorkspaces : BaseWindow, IActivateWorkspaces
    {
        /// <summary>
        /// Sole view model, also used as DataContext, so bound controls and these methods share one
        /// state.
        /// </summary>
        ActivateWorkspacesViewModel _vwmActivateWorkspaces;

        public event genericEventHandler<Dictionary<string, string>> activateClicked;
        public event ClickEventHandler cancelClicked;

        public ActivateWorkspaces()
        {
            _vwmActivateWorkspaces = new ActivateWorkspacesViewModel();
            this.closed += ActivateWorkspaces_closed;
            // Set before InitializeComponent so XAML bindings resolve against the view model from
            // the start.
            this.DataContext = _vwmActivateWorkspaces;
            InitializeComponent();
        }

        void ActivateWorkspaces_closed(IForm sender)
        {
            _vwmActivateWorkspaces.FreeDriveLetters();
        }

        public void RemoveWorkspace(string pLabel)
        {
            _vwmActivateWorkspaces.RemoveWorkspace(pLabel);
        }

        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            _vwmActivateWorkspaces.SetAvailableDriveLetters(pDriveLetters);
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing; otherwise the payload is whatever
            // GetDriveLetters returns at click time.
            if (activateClicked != null)
                activateClicked(_vwmActivateWorkspaces.GetDriveLetters());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
                cancelClicked();
        }

        private void chkImportEnabled_Checked(object sender, RoutedEventArgs e)
        {
            // Checking always leaves ActivationAllowed true.
            if (!_vwmActivateWorkspaces.ActivationAllowed)
                _vwmActivateWorkspaces.ActivationAllowed = true;
        }

        private void chkImportEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking disables activation only when no drive letters remain; with even one
            // entry, ActivationAllowed stays true.
            if (_vwmActivateWorkspaces.GetDriveLetters().Count == 0)
                _vwmActivateWorkspaces.ActivationAllowed = false;
        }

        public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace)
        {
            _vwmActivateWorkspaces.AddWorkspace(pLabel, pReservedDriveLetter, pFixed, pMessage, pTypeWorkspace, pRequiredDiskSpace);
        }
        public void SetAvailableDiskSpace(long pBytes)
        {
            // Stored on the view model, which does the disk-space comparison.
            _vwmActivateWorkspaces.AvailableDiskSpace = pBytes;
        }
        public void SetRequiredDiskSpace(string pLabel, long pBytes)
        {
            _vwmActivateWorkspaces.SetRequiredDiskSpace(pLabel, pBytes);
        }
    }
}
