/*
 * Carries no options; its namespace alone lets the factory find this source.
 */
namespace BelnoZo.Business.AddressBook.AddressBooks.Outlook2007
{
    public class DBSettings : AddressBookSettings
    {
        #region Constructors
        public DBSettings()
        {
        }
        #endregion	
    }
}
