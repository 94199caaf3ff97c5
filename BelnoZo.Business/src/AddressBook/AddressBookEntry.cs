/*
 * Holds one contact as a settable name and email pair. The CSV parsers leave the name empty or
 * build it from name columns, and the other sources pass the names their stores report.
 */
namespace BelnoZo.Business.AddressBook
{
    public class AddressBookEntry
    {
        private string name;
        private string email;
        public AddressBookEntry(string name, string email)
        {
            this.name = name;
            this.email = email;
        }
        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        public string Email
        {
            set { email = value; }
            get { return email; }
        }
        
    }
}
