/*
 * Sits between a contact-editing form and the code that handles its results, moving each event and
 * call to the right thread. The constructor subscribes to seven form events plus closed. Each
 * handler re-runs itself through MainSwitcher when needed, then raises this invoker's event of the
 * same name with the same arguments. The setters and list methods go the other way, through
 * GuiSwitcher. All but GetSelectedContacts hand off with runAsync and return nothing.
 * GetSelectedContacts uses TypeSafeThreadSwitcher instead, so the form's selection can come back
 * to the caller. When the form closes, every subscription is removed.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class EditYourContactsInvoker : BaseFormInvoker<IEditYourContacts>, IEditYourContacts
    {
        /// <summary>
        /// Makes eight subscriptions on the form. Each is undone by a matching line in
        /// _objGuiInterface_closed, so additions and removals must be kept in step.
        /// </summary>
        public EditYourContactsInvoker(IEditYourContacts pGuiInterface)
            : base(pGuiInterface)
        {

            _objGuiInterface.addClicked += new addContactClicked(_objGuiInterface_addClicked);
            _objGuiInterface.removeSelectedContactsClicked += new removeContactClicked(_objGuiInterface_removeSelectedContactsClicked);
            _objGuiInterface.okClicked += new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.importClicked += new ClickEventHandler(_objGuiInterface_importClicked);
            _objGuiInterface.selectedEmailChanged += new genericEventHandler<string>(_objGuiInterface_selectedEmailChanged);
            _objGuiInterface.updateClicked += new genericEventHandler<string, string, string>(_objGuiInterface_updateClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Removes all eight handlers, this one last. Fresh delegates match the stored ones because
        /// C# delegate equality compares the target and the method.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.addClicked -= new addContactClicked(_objGuiInterface_addClicked);
            _objGuiInterface.removeSelectedContactsClicked -= new removeContactClicked(_objGuiInterface_removeSelectedContactsClicked);
            _objGuiInterface.okClicked -= new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.importClicked -= new ClickEventHandler(_objGuiInterface_importClicked);
            _objGuiInterface.selectedEmailChanged -= new genericEventHandler<string>(_objGuiInterface_selectedEmailChanged);
            _objGuiInterface.updateClicked -= new genericEventHandler<string, string, string>(_objGuiInterface_updateClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        #region IEditYourContacts Members
        /// <summary>
        /// Listeners attach to these events, not to the form's. They are raised only after the
        /// MainSwitcher check has passed.
        /// </summary>
        public event removeContactClicked removeSelectedContactsClicked;

        public event addContactClicked addClicked;

        public event ClickEventHandler okClicked;

        public event ClickEventHandler cancelClicked;

        public event ClickEventHandler importClicked;

        public event genericEventHandler<string> selectedEmailChanged;

        public event genericEventHandler<string, string, string> updateClicked;

        /// <summary>
        /// When a switch is needed, the method hands itself to runAsync and returns at once. The
        /// event fires on the later pass where SwitchRequired is false.
        /// </summary>
        void _objGuiInterface_importClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_importClicked));
                return;
            }

            if (importClicked != null)
                importClicked();
        }

        /// <summary>
        /// Same re-entry pattern, with no argument to carry.
        /// </summary>
        void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_cancelClicked));
                return;
            }

            if (cancelClicked != null)
                cancelClicked();
        }

        /// <summary>
        /// Same re-entry pattern as the cancel and import handlers.
        /// </summary>
        void _objGuiInterface_okClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_okClicked));
                return;
            }

            if (okClicked != null)
                okClicked();
        }

        /// <summary>
        /// The email list from the form is passed on unchanged. An empty list still raises the
        /// event, because no count check is made here.
        /// </summary>
        private void _objGuiInterface_removeSelectedContactsClicked(List<string> pEmails)
        {
            TypeSafeAsyncThreadSwitcher<List<string>> objSwitcher = new TypeSafeAsyncThreadSwitcher<List<string>>(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<List<string>>.func(_objGuiInterface_removeSelectedContactsClicked), pEmails);
                return;
            }

            if (removeSelectedContactsClicked != null)
                removeSelectedContactsClicked(pEmails);
        }

        /// <summary>
        /// Arguments arrive as name then email. AddContact below takes email then name, so the
        /// order is reversed between the two directions and is easy to swap by mistake.
        /// </summary>
        void _objGuiInterface_addClicked(string pName, string pEmail)
        {
            TypeSafeAsyncThreadSwitcher<string,string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string,string>(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                // The generic arguments and the argument order must match the handler's signature,
                // or the re-entered call receives mixed-up values.
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string,string>.func(_objGuiInterface_addClicked), pName, pEmail);
                return;
            }

            if (addClicked != null)
                addClicked(pName, pEmail);
        }

        /// <summary>
        /// Carries the newly selected email value through MainSwitcher before re-raising it.
        /// </summary>
        void _objGuiInterface_selectedEmailChanged(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(_objGuiInterface_selectedEmailChanged), pValue);
                return;
            }

            if (selectedEmailChanged != null)
                selectedEmailChanged(pValue);
        }

        /// <summary>
        /// The three strings keep their order (old email, new email, new name) through the switch
        /// and into updateClicked.
        /// </summary>
        void _objGuiInterface_updateClicked(string pOldEmail, string pNewEmail, string pNewName)
        {
            TypeSafeAsyncThreadSwitcher<string, string, string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string, string, string>(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string,string,string>.func(_objGuiInterface_updateClicked), pOldEmail, pNewEmail, pNewName);
                return;
            }

            if (updateClicked != null)
                updateClicked(pOldEmail, pNewEmail, pNewName);
        }

        #endregion

        #region IEditYourContacts Members

        /// <summary>
        /// Calls into the form use GuiSwitcher. The form is updated only on a pass where
        /// SwitchRequired is false.
        /// </summary>
        public void SetAccountEmailAddress(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetAccountEmailAddress), pValue);
                return;
            }

            _objGuiInterface.SetAccountEmailAddress(pValue);
        }

        /// <summary>
        /// Same GuiSwitcher hand-off as SetAccountEmailAddress.
        /// </summary>
        public void SetEditEmailAddress(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetEditEmailAddress), pValue);
                return;
            }

            _objGuiInterface.SetEditEmailAddress(pValue);
        }

        /// <summary>
        /// Same hand-off, for the name field.
        /// </summary>
        public void SetEditName(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetEditName), pValue);
                return;
            }

            _objGuiInterface.SetEditName(pValue);
        }

        /// <summary>
        /// Takes email first, then name, which is the reverse of the addClicked event's order.
        /// </summary>
        public void AddContact(string pEmail, string pName)
        {
            TypeSafeAsyncThreadSwitcher<string,string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string,string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string,string>.func(AddContact), pEmail, pName);
                return;
            }

            _objGuiInterface.AddContact(pEmail, pName);
        }

        /// <summary>
        /// Identifies the contact to remove by email alone.
        /// </summary>
        public void RemoveContact(string pEmail)
        {
            TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(RemoveContact), pEmail);
                return;
            }

            _objGuiInterface.RemoveContact(pEmail);
        }

        /// <summary>
        /// There are no arguments, so the parameterless switcher is used.
        /// </summary>
        public void ClearContacts()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(ClearContacts));
                return;
            }

            _objGuiInterface.ClearContacts();
        }

        /// <summary>
        /// The only method here that returns a value. It uses TypeSafeThreadSwitcher and its run
        /// method in place of runAsync, and returns whatever run gives back from the re-entered
        /// call. Without a switch, it reads the selection straight from the form.
        /// </summary>
        public List<string> GetSelectedContacts()
        {
            TypeSafeThreadSwitcher<List<string>> objSwitcher = new TypeSafeThreadSwitcher<List<string>>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                return objSwitcher.run(new TypeSafeThreadSwitcher<List<string>>.func(GetSelectedContacts));
            }

            return _objGuiInterface.GetSelectedContacts();
        }
        #endregion
    }
}
