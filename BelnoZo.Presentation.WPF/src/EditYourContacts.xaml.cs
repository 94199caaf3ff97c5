/*
 * Window for editing a contact list. It shows the contacts and the edit fields through a view
 * model and reports each user action to its caller as an event, while the caller applies changes
 * back through AddContact, RemoveContact, ClearContacts and the setters. Selecting contacts copies
 * the first selected one into the edit fields and records its address in EmailToUpdate. The Add
 * button and the Enter key share one rule: an empty EmailToUpdate raises addClicked, anything else
 * raises updateClicked with the old address. Clearing the edit address drops EmailToUpdate and
 * returns the window to adding.
 */
namespace BelnoZo.Presentation.WPF
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using BelnoZo.Presentation.Interfaces;

    public partial class EditYourContacts : BaseWindow, IEditYourContacts
    {

        EditYourContactsViewModel _vwmEditYourContacts;

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler importClicked;
        public event removeContactClicked removeSelectedContactsClicked;
        public event addContactClicked addClicked;
        public event genericEventHandler<string> selectedEmailChanged;
        public event genericEventHandler<string, string, string> updateClicked;

        public EditYourContacts()
        {

            this._vwmEditYourContacts = new EditYourContactsViewModel();
            this.DataContext = this._vwmEditYourContacts;

            // The handler is attached to this collection instance, so selection tracking depends
            // on SelectedItems keeping the same object.
            this._vwmEditYourContacts.SelectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);

            this.InitializeComponent();

        }

        public List<string> GetSelectedContacts()
        {

            // Addresses come back in selection order; with nothing selected the list is empty.
            List<string> emails = new List<string>();

            for (int i = 0; i < this._vwmEditYourContacts.SelectedItems.Count; i++)
            {
                emails.Add(this._vwmEditYourContacts.SelectedItems[i].EmailAddress);
            }

            return emails;
        }

        public void SetAccountEmailAddress(string pValue)
        {
            this._vwmEditYourContacts.Account = pValue;
        }

        public void SetEditEmailAddress(string pValue)
        {
            this._vwmEditYourContacts.EmailAddress = pValue;
        }

        public void SetEditName(string pValue)
        {
            this._vwmEditYourContacts.Name = pValue;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            if (this.okClicked != null)
            {
                this.okClicked();
            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            if (this.cancelClicked != null)
            {
                this.cancelClicked();
            }

        }

        private void btnRemoveSelectedContacts_Click(object sender, RoutedEventArgs e)
        {

            if (this.removeSelectedContactsClicked != null)
            {

                // The address list is built only when someone listens to the event.
                List<string> emailAddresses = new List<string>();

                for (int i = 0; i < this._vwmEditYourContacts.SelectedItems.Count; i++)
                {
                    emailAddresses.Add(this._vwmEditYourContacts.SelectedItems[i].EmailAddress);
                }

                this.removeSelectedContactsClicked(emailAddresses);
            }

        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {

            // Example: selecting a contact whose address is A sets EmailToUpdate to A; changing
            // the address field to B and clicking then raises updateClicked(A, B, name). With
            // EmailToUpdate empty, addClicked receives the name first, then the address.
            if (string.IsNullOrEmpty(this._vwmEditYourContacts.EmailToUpdate))
            {
                if (this.addClicked != null)
                {
                    this.addClicked(this._vwmEditYourContacts.Name, this._vwmEditYourContacts.EmailAddress);
                }
            }
            else
            {
                if (this.updateClicked != null)
                {
                    this.updateClicked(this._vwmEditYourContacts.EmailToUpdate, this._vwmEditYourContacts.EmailAddress, this._vwmEditYourContacts.Name);
                }
            }

        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {

            if (this.importClicked != null)
            {
                this.importClicked();
            }

        }

        public void AddContact(string pEmail, string pName)
        {
            this._vwmEditYourContacts.AddContact(pEmail, pName);
        }

        public void RemoveContact(string pEmail)
        {
            this._vwmEditYourContacts.RemoveContact(pEmail);

            // When the edit field shows the removed contact, clearing it also empties
            // EmailToUpdate and EmailInCollection through the view model's setter, so the next Add
            // creates a new contact instead of updating the removed one.
            if (this._vwmEditYourContacts.EmailAddress.Equals(pEmail))
            {
                this._vwmEditYourContacts.EmailAddress = string.Empty;
            }

        }

        public void ClearContacts()
        {
            // Only the list is cleared; the edit fields and EmailToUpdate keep their values.
            this._vwmEditYourContacts.Contacts.Clear();
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Only a non-empty selection updates the edit fields; when the selection empties, the
            // fields keep the last contact's values. With several items selected, the first one in
            // SelectedItems is used.
            if (this._vwmEditYourContacts.SelectedItems.Count > 0)
            {
                this._vwmEditYourContacts.EmailAddress = this._vwmEditYourContacts.SelectedItems[0].EmailAddress;
                this._vwmEditYourContacts.Name = this._vwmEditYourContacts.SelectedItems[0].Name;
                this._vwmEditYourContacts.EmailToUpdate = this._vwmEditYourContacts.SelectedItems[0].EmailAddress;
                this._vwmEditYourContacts.EmailInCollection = true;

                if (this.selectedEmailChanged != null)
                {
                    this.selectedEmailChanged(this._vwmEditYourContacts.SelectedItems[0].EmailAddress); 
                }

            }

        }

        private void gpbEditYourContacts_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter repeats the Add button's add-or-update rule; marking the event handled stops
            // it from travelling further up the element tree, while other keys pass through
            // untouched.
            if (e.Key == Key.Return)
            {

                if (string.IsNullOrEmpty(this._vwmEditYourContacts.EmailToUpdate))
                {

                    if (this.addClicked != null)
                    {
                        this.addClicked(this._vwmEditYourContacts.Name, this._vwmEditYourContacts.EmailAddress);
                    }
                }
                else
                {

                    if (this.updateClicked != null)
                    {
                        this.updateClicked(this._vwmEditYourContacts.EmailToUpdate, this._vwmEditYourContacts.EmailAddress, this._vwmEditYourContacts.Name);
                    }

                }

                e.Handled = true;

            }
        }
    }

}
