/*
 * Bindable state for a create-directory dialog: the logged-on accounts and the vaults to choose
 * from, the chosen or new vault, the target path, the validation status, and a Create command.
 * Each setter stores its value and raises a change notification under the property's name, even
 * when the value has not changed.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// State of the CreateDirectory dialog (written for the build from CreateDirectory.xaml(.cs), its callers).
    /// </summary>
    public class CreateDirectoryViewModel : ViewModel
    {
        private string _strAccountEmail, _strNewVaultLabel, _strVaultLabel, _strVaultName, _strDirectoryPath;
        private bool _blnUseExisting, _blnAllowVaultCreation;
        private GUIValidationStatus _enmValidationStatus;

        /// <summary>
        /// Both collections are get-only, so bindings keep one instance; callers fill them with
        /// Clear and Add rather than replacing them.
        /// </summary>
        public ObservableCollection<string> LoggedOnEmails { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> AvailableVaults { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Stays null until the view sets it; a plain setter without notification, so it must be
        /// set before bindings read it.
        /// </summary>
        public ICommand Create { get; set; }

        public string AccountEmail { get { return _strAccountEmail; } set { _strAccountEmail = value; onPropertyChanged("AccountEmail"); } }

        public string NewVaultLabel { get { return _strNewVaultLabel; } set { _strNewVaultLabel = value; onPropertyChanged("NewVaultLabel"); } }

        public string VaultLabel { get { return _strVaultLabel; } set { _strVaultLabel = value; onPropertyChanged("VaultLabel"); } }

        public string VaultName { get { return _strVaultName; } set { _strVaultName = value; onPropertyChanged("VaultName"); } }

        public string DirectoryPath { get { return _strDirectoryPath; } set { _strDirectoryPath = value; onPropertyChanged("DirectoryPath"); } }

        public bool UseExisting { get { return _blnUseExisting; } set { _blnUseExisting = value; onPropertyChanged("UseExisting"); } }

        public bool AllowVaultCreation { get { return _blnAllowVaultCreation; } set { _blnAllowVaultCreation = value; onPropertyChanged("AllowVaultCreation"); } }

        /// <summary>
        /// Starts at the enum's default value until a validation result is set.
        /// </summary>
        public GUIValidationStatus ValidationStatus { get { return _enmValidationStatus; } set { _enmValidationStatus = value; onPropertyChanged("ValidationStatus"); } }
    }
}
