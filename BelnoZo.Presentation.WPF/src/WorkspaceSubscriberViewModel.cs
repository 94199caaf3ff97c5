/*
 * One row of the subscriber list, holding a name, an email and a status string. The status enum is
 * turned into display text once, in the constructor, by using its member name as a
 * LocalizedStrings key. Later changes arrive through the Status setter as plain text. Each setter
 * stores its value and then passes its own property name to onPropertyChanged.
 */
namespace BelnoZo.Presentation.WPF
{
    using BelnoZo.Presentation.Interfaces;
    using BelnoZo.Presentation.Interfaces.Properties;

    public class WorkspaceSubscriberViewModel : ViewModel
    {
        private string _strName;
        private string _strEmail;
        private string _strStatus;

        public WorkspaceSubscriberViewModel(string pName, string pEmail, GUISubscriberStatus pStatus)
        {
            _strName = pName;
            _strEmail = pEmail;
            _strStatus = GetStatusText(pStatus);
        }

        public string Name
        {
            get
            {
                return _strName;
            }

            set
            {
                _strName = value;
                onPropertyChanged("Name");
            }
        }

        public string Email
        {
            get
            {
                return _strEmail;
            }

            set
            {
                _strEmail = value;
                onPropertyChanged("Email");
            }
        }

        public string Status
        {
            get
            {
                return _strStatus;
            }

            set
            {
                _strStatus = value;
                onPropertyChanged("Status");
            }
        }

        private string GetStatusText(GUISubscriberStatus pStatus)
        {
            // The key is the enum member's name from ToString(). A numeric value with no named
            // member yields its digits as the key instead.
            return LocalizedStrings.getString(pStatus.ToString());
        }
    }
}
