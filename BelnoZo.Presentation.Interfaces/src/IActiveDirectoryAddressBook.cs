/*
 * Dialog contract for an Active Directory address book, in which searchClicked passes the query
 * text, the presenter fills in the matching contacts, and the selected contacts are read back as
 * strings.
 */
using System.Collections.Generic;
using Utilities.Interfaces;

namespace BelnoZo.Presentation.Interfaces
{
    public delegate void searchClicked(string pQuery);

    public interface IActiveDirectoryAddressBook : BelnoZo.Presentation.Interfaces.IForm
    {
        event searchClicked searchClicked;
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler helpClicked;

        void SetAvailableContacts(List<ActiveDirectoryContact> pContacts);
        List<string> GetSelectedContacts();
    }
}
