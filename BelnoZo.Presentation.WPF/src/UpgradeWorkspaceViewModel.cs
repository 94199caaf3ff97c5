/*
 * Holds the fileserver label text for the upgrade window. It starts as an empty string, and every
 * set stores the value and then hands the property name to onPropertyChanged.
 */
namespace BelnoZo.Presentation.WPF
{
    public class UpgradeWorkspaceViewModel : ViewModel
    {
        private string _strFileserverLabel;

        public UpgradeWorkspaceViewModel()
        {
            _strFileserverLabel = string.Empty;
        }

        public string FileserverLabel
        {
            get
            {
                return _strFileserverLabel;
            }

            set
            {
                _strFileserverLabel = value;
                onPropertyChanged("FileserverLabel");
            }
        }
    }
}
