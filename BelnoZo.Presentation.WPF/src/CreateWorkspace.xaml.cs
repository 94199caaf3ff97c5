/*
 * Code-behind for the create-workspace dialog, acting as a thin adapter between callers of
 * ICreateWorkspace and a CreateWorkspaceViewModel that holds every value. The Set and Get methods
 * forward straight to view model properties or methods, so callers read back whatever was last
 * written there by them or by the bound controls. User actions go outward as events that carry the
 * current view model values. Closing the window hands drive letters back through FreeDriveLetters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for CreateWorkspace.xaml
    /// </summary>
    public partial class CreateWorkspace : BaseWindow, ICreateWorkspace
    {
        private CreateWorkspaceViewModel _vwmCreateWorkspace;

        public CreateWorkspace()
        {
            // The view model becomes the data context before InitializeComponent, so the XAML
            // bindings find it as soon as the controls are built.
            _vwmCreateWorkspace = new CreateWorkspaceViewModel();
            this.DataContext = _vwmCreateWorkspace;
            // Subscribing to the base window's closed event lets the view model release its drive
            // letters whenever BaseWindow raises closed.
            closed += new ClosedEventHandler(CreateWorkspace_closed);
            this.Loaded += CreateWorkspace_Loaded;

            InitializeComponent();
        }

        void CreateWorkspace_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs after InitializeComponent has created the text box, so the label field
            // takes keyboard focus when the window opens.
            txtWorkspaceLabel.Focus();
        }

        void CreateWorkspace_closed(IForm sender)
        {
            _vwmCreateWorkspace.FreeDriveLetters();
        }

        #region Events

        public event CreateWorkspaceOkClicked okClicked;

        public event LabelChangedEventHandler labelChanged;

        public event genericEventHandler accountSelectionChanged;
        #endregion

        #region Public interface ICreateWorkspace

        //-----------------------------------------------------------------------------------------
        // Implementation of IForm was moved from ICreateWorkspace to BaseWindow due
        // to referencing problems of callers of BaseWindow.showDialog(), e.g. ambiguous invocation
        //-----------------------------------------------------------------------------------------

        public void SetFileserverLabel(string pValue)
        {
            _vwmCreateWorkspace.FileserverLabel = pValue;
        }

        public string GetFileserverLabel()
        {
            return _vwmCreateWorkspace.FileserverLabel;
        }

        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            _vwmCreateWorkspace.SetUnusedDriveLetters(pDriveLetters);
        }

        public void SetFixedDrive(bool pIsFixed, string pDriveLetter)
        {
            _vwmCreateWorkspace.SetFixedDrive(pIsFixed, pDriveLetter);
        }

        public void SetDriveType(bool pIsFixed, bool pUseNonCache)
        {
            _vwmCreateWorkspace.UseNonCache = pUseNonCache;
            _vwmCreateWorkspace.DriveTypeFixed = pIsFixed;
        }

        public void SetDriveTypeOptionEnabled(bool pEnabled)
        {
            _vwmCreateWorkspace.DriveTypeOptionEnabled = pEnabled;
        }

        public void SetValidationStatus(GUIValidationStatus pStatus)
        {
            _vwmCreateWorkspace.ValidationStatus = pStatus;
        }

        public string GetSelectedDriveLetter()
        {
            return _vwmCreateWorkspace.SelectedDriveLetter;
        }

        public void SetAccounts(List<string> pAccounts)
        {
            _vwmCreateWorkspace.SetAccounts(pAccounts);
        }

        public string GetSelectedAccount()
        {
            return _vwmCreateWorkspace.SelectedAccount;
        }

        public bool GetUseNonCachedDriveType()
        {
            // Returns true only when DriveType equals winfsp_non_cache; every other drive type
            // gives false.
            return (_vwmCreateWorkspace.DriveType == GUIDriveType.winfsp_non_cache);
        }
        #endregion


        #region Private event handler
        private void cboAccount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The event is raised with no arguments, so subscribers must call GetSelectedAccount
            // to learn the new choice.
            if (accountSelectionChanged != null)
            {
                accountSelectionChanged();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (okClicked != null)
            {
                // The arguments are read from the view model at click time, in the order account,
                // label, drive letter, not from the controls directly.
                okClicked(_vwmCreateWorkspace.SelectedAccount, _vwmCreateWorkspace.FileserverLabel, _vwmCreateWorkspace.SelectedDriveLetter);
            }
        }

        private void txtWorkspaceLabel_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (labelChanged != null)
            {
                // Passes the view model's FileserverLabel, not the text box's text, so the value
                // reported is whatever the binding has written there by the time TextChanged
                // fires.
                labelChanged(_vwmCreateWorkspace.FileserverLabel);
            }
        }

        #endregion
    }
}
