using System.Collections.Generic;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// State of the AddExistingAccountWizardImportWorkspaces dialog (written for the build from
    /// AddExistingAccountWizardImportWorkspaces.xaml.cs, its caller): the ActivateWorkspaces dialog's state, as 015's
    /// import controller is its activate controller; the import hands the free drive letters in as unused ones.
    /// </summary>
    public class AddExistingAccountWizardImportWorkspacesViewModel : ActivateWorkspacesViewModel
    {
        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            SetAvailableDriveLetters(pDriveLetters);
        }
    }
}
