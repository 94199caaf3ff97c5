/*
 * Holds one ignore entry shown on the dashboard. The ignore text, workspace label and vault name
 * are fixed once constructed, while the active flag can be toggled and announces each real change
 * to its listeners.
 */
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    public class DashboardIgnoreFileViewModel : ViewModel
    {
        /// <summary>
        /// Stores every argument as given, with no null or empty checks.
        /// </summary>
        public DashboardIgnoreFileViewModel(string pIgnore, bool pActive, string pWorkspaceLabel, string vaultName)
        {
            _strIgnore = pIgnore;
            _bActive = pActive;
            _strWorkspaceLabel = pWorkspaceLabel;
            VaultName = vaultName;
        }
        //.............................................................................
        public string Ignore => _strIgnore;
        //.............................................................................
        public bool Active
        {
            get { return _bActive; }
            set
            {
                // Setting the same value again raises no notification. The name passed must match
                // the property for bindings to refresh.
                if (_bActive != value)
                {
                    _bActive = value;
                    onPropertyChanged("Active");
                }
            }
        }
        //.............................................................................
        public string WorkspaceLabel => _strWorkspaceLabel;

        /// <summary>
        /// Get-only, so it is assigned once in the constructor and needs no change notification.
        /// </summary>
        public string VaultName { get; }

        private string _strIgnore;
        private bool _bActive;
        private readonly string _strWorkspaceLabel;
    }
}
