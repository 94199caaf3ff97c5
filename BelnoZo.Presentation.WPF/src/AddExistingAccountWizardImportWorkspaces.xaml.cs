/*
 * Window that shows the workspaces to be imported, each with its own drive letter choice and disk
 * space figures. It hands the user's Import or Cancel decision back to its caller through events.
 * Every public method forwards to one view model, which is also the window's DataContext, so the
 * caller changes the display only through these calls. When the base window raises its closing
 * event, the view model is told to free its drive letters.
 */
namespace BelnoZo.Presentation.WPF
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using BelnoZo.Presentation.Interfaces;

    public partial class AddExistingAccountWizardImportWorkspaces : BaseWindow, IAddExistingAccountWizardImportWorkspaces
    {

        /// <summary>
        /// Created once in the constructor and shared by the bindings and every method below.
        /// </summary>
        AddExistingAccountWizardImportWorkspacesViewModel _vwmAddExistingAccountWizardImportWorkspaces;

        public event genericEventHandler<Dictionary<string, string>> importClicked;
        public event ClickEventHandler cancelClicked;

        public AddExistingAccountWizardImportWorkspaces()
        {

            this._vwmAddExistingAccountWizardImportWorkspaces = new AddExistingAccountWizardImportWorkspacesViewModel();
            this.closing += new ClosingEventHandler(AddExistingAccountWizardImportWorkspaces_closing);

            // DataContext is set before InitializeComponent, so bindings declared in the markup
            // find the view model as soon as they are built.
            this.DataContext = this._vwmAddExistingAccountWizardImportWorkspaces;

            this.InitializeComponent();

        }

        private void AddExistingAccountWizardImportWorkspaces_closing()
        {
            this._vwmAddExistingAccountWizardImportWorkspaces.FreeDriveLetters();
        }

        public void RemoveWorkspace(string pLabel)
        {

            this._vwmAddExistingAccountWizardImportWorkspaces.RemoveWorkspace(pLabel);

        }

        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            this._vwmAddExistingAccountWizardImportWorkspaces.SetUnusedDriveLetters(pDriveLetters);
        }

        public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace)
        {
            this._vwmAddExistingAccountWizardImportWorkspaces.AddWorkspace(pLabel, pReservedDriveLetter, pFixed, pMessage, pTypeWorkspace, pRequiredDiskSpace);
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {

            // With no subscriber the click does nothing; otherwise the handler gets the dictionary
            // that the view model's GetDriveLetters builds at the moment of the click.
            if (this.importClicked != null)
            {
                this.importClicked(this._vwmAddExistingAccountWizardImportWorkspaces.GetDriveLetters());
            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            if (this.cancelClicked != null)
            {
                this.cancelClicked();
            }

        }

        public void SetAvailableDiskSpace(long pBytes)
        {
            this._vwmAddExistingAccountWizardImportWorkspaces.AvailableDiskSpace = pBytes;
        }

        public void SetRequiredDiskSpace(string pLabel, long pBytes)
        {
            this._vwmAddExistingAccountWizardImportWorkspaces.SetRequiredDiskSpace(pLabel, pBytes);
        }
    }
}
