/*
 * Row model for one workspace in the import wizard. It keeps a label, a workspace type, a display
 * message and a required disk size, and it owns a drive letter selector built from the preferred
 * letter and the fixed flag. The message is resolved once in the constructor. The required size
 * and the list of unused drive letters can be changed later through RequiredDiskSpace and
 * SetUnusedDriveLetters.
 */
namespace BelnoZo.Presentation.WPF
{
    
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using BelnoZo.Presentation.Interfaces;
    using BelnoZo.Presentation.Interfaces.Properties;

    public class AddExistingAccountWizardImportWorkspacesWorkspaceViewModel : ViewModel
    {

        string _strLabel;
        string _strMessage;
        DriveLetterSelectorViewModel _vwmSelector;
        GUIWorkspaceType _gwtWorkspaceType;
        /// <summary>
        /// The -2 initializer is always replaced by the constructor's pRequiredDiskSpace.
        /// </summary>
        long _lngRequiredDiskSpace = -2;

        public AddExistingAccountWizardImportWorkspacesWorkspaceViewModel(string pLabel, string pPreferredDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace)
        {

            this._strLabel = pLabel;
            this._gwtWorkspaceType = pTypeWorkspace;
            // The message code's enum name is the lookup key; if LocalizedStrings returns null or
            // an empty string, the name itself is shown, so a code with no localized text still
            // displays as its raw name.
            string value = pMessage.ToString();
            string message = LocalizedStrings.getString(value);

            if (!string.IsNullOrEmpty(message))
            {
                this._strMessage = message;
            }
            else
            {
                this._strMessage = value;
            }

            this._lngRequiredDiskSpace = pRequiredDiskSpace;

            this._vwmSelector = new DriveLetterSelectorViewModel(true, pFixed, pPreferredDriveLetter);

        }

        public long RequiredDiskSpace
        {
            get
            {
                return this._lngRequiredDiskSpace;
            }
            set
            {
                // Notifies only on a real change, so setting the same size again causes no UI
                // refresh.
                if (this._lngRequiredDiskSpace != value)
                {
                    this._lngRequiredDiskSpace = value;
                    onPropertyChanged("RequiredDiskSpace");
                }
            }
        }

        public string Label
        {
            get
            {
                return this._strLabel;
            }
        }

        public string Message
        {
            get
            {
                return this._strMessage;
            }
        }

        public DriveLetterSelectorViewModel DriveLetterSelector
        {
            get
            {
                return this._vwmSelector;
            }
        }

        public GUIWorkspaceType WorkspaceType
        {
            get
            {
                return this._gwtWorkspaceType;
            }
        }

        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {

            // Copies the list into a fresh ObservableCollection and replaces the selector's
            // collection rather than editing it; a null list throws on Count.
            ObservableCollection<string> unusedDrives = new ObservableCollection<string>();

            for (int i = 0; i < pDriveLetters.Count; i++)
            {
                unusedDrives.Add(pDriveLetters[i]);
            }

            this._vwmSelector.UnusedDriveLetters = unusedDrives;

        }

        public void FreeDriveLetter()
        {
            this._vwmSelector.FreeDriveLetter();
        }

    }
}
