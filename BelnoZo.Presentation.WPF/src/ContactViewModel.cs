/*
 * Bindable pair of an email address and a name that stands for one contact row in the contacts
 * editor.
 */
namespace BelnoZo.Presentation.WPF
{

    public class ContactViewModel : ViewModel
    {

        string _strEmailAddress = "";
        string _strName = "";

        public ContactViewModel()
        {
            this._strEmailAddress = "";
            this._strName = "";
        }

        public ContactViewModel(string pEmailAddress, string pName)
        {
            this._strEmailAddress = pEmailAddress;
            this._strName = pName;
        }

        public string EmailAddress
        {
            get { return this._strEmailAddress; }
            // Both setters raise a change notification even when the value is unchanged; neither
            // value is checked for null.
            set
            {
                this._strEmailAddress = value;
                this.onPropertyChanged("EmailAddress");
            }
        }

        public string Name
        {
            get { return this._strName; }
            set
            {
                this._strName = value;
                this.onPropertyChanged("Name");
            }
        }

    }
}
