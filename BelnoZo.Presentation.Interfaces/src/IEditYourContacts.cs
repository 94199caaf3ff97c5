/*
 * Contact editor contract, in which the presenter fills the list through AddContact or
 * ClearContacts and handles the add, update and remove events raised by the view.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public delegate void addContactClicked(string pName, string pEmail);
    /// <summary>
    /// Takes a list, so one event can remove several selected contacts.
    /// </summary>
    public delegate void removeContactClicked(List<string> pEmail);

    public interface IEditYourContacts : IForm
    {
        event removeContactClicked removeSelectedContactsClicked;
        event addContactClicked addClicked;
        /// <summary>
        /// Carries three strings to the update handler.
        /// </summary>
        event genericEventHandler<string, string, string> updateClicked;
        event genericEventHandler<string> selectedEmailChanged;
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler importClicked;

        void AddContact(string pEmail, string pName);
        void RemoveContact(string pEmail);
        void ClearContacts();
        void SetAccountEmailAddress(string pValue);
        void SetEditEmailAddress(string pValue);
        void SetEditName(string pValue);
        List<string> GetSelectedContacts();
    }
}
