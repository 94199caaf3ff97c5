/*
 * State behind the contacts editor: the contact list, the current selection, the edit fields and
 * the account address. EmailToUpdate holds the address of the contact being edited and decides
 * whether the view adds or updates. The EmailAddress setter resets it whenever the edit address
 * becomes null or empty. All other properties raise change notifications for binding.
 */
namespace BelnoZo.Presentation.WPF
{

    using System.Collections.ObjectModel;

    public class EditYourContactsViewModel : ViewModel
    {

        private string _strEmailAddress;
        private string _strName;
        private string _strAccount;
        private string _strEmailAddressToUpdate;
        private bool _blnEmailInCollection;
        private ObservableCollection<ContactViewModel> _lstContacts;
        private ObservableCollection<ContactViewModel> _lstSelectedItems;

        public EditYourContactsViewModel()
        {

            _strEmailAddress = "";
            _strName = "";
            _strAccount = "";
            _strEmailAddressToUpdate = "";
            _blnEmailInCollection = false;

            _lstContacts = new ObservableCollection<ContactViewModel>();
            _lstSelectedItems = new ObservableCollection<ContactViewModel>();

        }

        public string Account
        {
            get { return this._strAccount; }
            set
            {
                this._strAccount = value;
                this.onPropertyChanged("Account");
            }
        }

        public string EmailAddress
        {
            get { return this._strEmailAddress; }
            set
            {

                this._strEmailAddress = value;
                this.onPropertyChanged("EmailAddress");

                // An emptied address ends editing: EmailToUpdate is cleared on its field directly,
                // and EmailInCollection goes false with a notification, which returns the view to
                // add mode.
                if (string.IsNullOrEmpty(value))
                {
                    this._strEmailAddressToUpdate = string.Empty;
                    this.EmailInCollection = false;
                }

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

        public bool EmailInCollection
        {
            get { return this._blnEmailInCollection; }
            set
            {
                this._blnEmailInCollection = value;
                this.onPropertyChanged("EmailInCollection");
            }
        }

        public ObservableCollection<ContactViewModel> Contacts
        {
            get { return this._lstContacts; }
            set
            {
                this._lstContacts = value;
                this.onPropertyChanged("Contacts");
            }
        }

        public ObservableCollection<ContactViewModel> SelectedItems
        {
            get { return this._lstSelectedItems; }
            set
            {
                this._lstSelectedItems = value;
                this.onPropertyChanged("SelectedItems");
            }
        }

        /// <summary>
        /// Raises no change notification, so nothing bound to it refreshes; the view reads it only
        /// when Add or Enter is handled.
        /// </summary>
        public string EmailToUpdate
        {
            get { return this._strEmailAddressToUpdate; }
            set
            {
                this._strEmailAddressToUpdate = value;
            }
        }

        public void AddContact(string pEmail, string pName)
        {
            // No duplicate check is made, so the same address can appear more than once.
            this.Contacts.Add(new ContactViewModel(pEmail, pName));
        }

        public void RemoveContact(string pEmail)
        {

            // Removes only the first contact whose address matches exactly (ordinal,
            // case-sensitive); later duplicates stay, and no match leaves the list unchanged.
            for (int i = 0; i < this.Contacts.Count; i++)
            {
                if (this.Contacts[i].EmailAddress.Equals(pEmail))
                {
                    this.Contacts.RemoveAt(i);
                    return;
                }
            }

        }

    }

}
