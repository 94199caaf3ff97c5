/*
 * Runs an Active Directory contact picker: a query of three or more characters starts a user
 * search on a worker and a group search on the calling thread, and the two results are merged,
 * sorted and shown. _blnSearchingForGroups and _intSearchId are shared between the two paths: the
 * completion waits for the flag to clear and drops results whose id is stale. OK passes the
 * selected contacts to subscribers of the static contactsSelected event and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Utilities;
using Utilities.Interfaces;
using Utilities.Threading;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    public class ActiveDirectoryAddressBookController : BaseController<IActiveDirectoryAddressBook, ActiveDirectoryAddressBookFormInfo>
    {
        /// <summary>
        /// True while the group search runs; the user-search completion polls it before touching
        /// _lstAvailableContacts.
        /// </summary>
        protected Boolean _blnSearchingForGroups;
        /// <summary>
        /// Incremented for each accepted query and handed to the worker as its tag. Example: query
        /// "smi" gets 1, then "smith" gets 2; when the first user search finishes, its tag "1" no
        /// longer matches "2" and its results are dropped.
        /// </summary>
        protected int _intSearchId;
        protected List<ActiveDirectoryContact> _lstAvailableContacts= new List<ActiveDirectoryContact>();

        /// <summary>
        /// Static, so it receives selections from any instance of this form; raised only when a
        /// handler is attached and at least one contact is selected.
        /// </summary>
        public static event genericEventHandler<List<string>> contactsSelected;

        #region construction
        public ActiveDirectoryAddressBookController(IActiveDirectoryAddressBook pGuiInterface)
            : base(pGuiInterface) {}

        public ActiveDirectoryAddressBookController(IActiveDirectoryAddressBook pGuiInterface, ActiveDirectoryAddressBookFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo) {}
        #endregion

        protected override void initialise()
        {
            _GuiInterface.searchClicked += new searchClicked(_GuiInterface_searchClicked);
            _GuiInterface.okClicked += new ClickEventHandler(btnOk_Clicked);
            _GuiInterface.helpClicked += new ClickEventHandler(_GuiInterface_helpClicked);
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Clicked);

            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.searchClicked -= new searchClicked(_GuiInterface_searchClicked);
            _GuiInterface.okClicked -= new ClickEventHandler(btnOk_Clicked);
            _GuiInterface.helpClicked -= new ClickEventHandler(_GuiInterface_helpClicked);
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Clicked);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        #region event handlers
        void _GuiInterface_load()
        {            
            // The wait message is cleared right after it is set, so the form starts without one.
            _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_STARTUP_PLEASEWAIT, GUIKnightRiderType.FORWARD);
            _GuiInterface.ClearMessage();
        }

        void btnOk_Clicked()
        {
            if (contactsSelected != null)
            {
                List<string> selected = _GuiInterface.GetSelectedContacts();
                if (selected.Count > 0)
                {
                    contactsSelected(selected);
                }
            }
            _GuiInterface.Close();
        }

        void _GuiInterface_helpClicked()
        {
            Browser.go(Settings.ActiveDirectoryAddressBookHelpUrl);
        }

        void _GuiInterface_searchClicked(String pQuery)
        {
            // Shorter queries are rejected before any search starts.
            if (pQuery.Length < 3)
            {
                _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_TOOSHORT, GUIKnightRiderType.BACKWARD);
            }
            else
            {
                try
                {
                    _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_PLEASEWAIT, GUIKnightRiderType.FORWARD);
                    _blnSearchingForGroups = true;
                    _intSearchId++;
                    DelegateWorker<String, List<ActiveDirectoryContact>, String> objWorker = new DelegateWorker<string, List<ActiveDirectoryContact>, string>();
                    objWorker.executeOnComplete(new DelegateWorker<string, List<ActiveDirectoryContact>, string>.CompleteDelegate(this.searchUsersComplete), _intSearchId.ToString());
                    objWorker.RunAsync(new DelegateWorker<string, List<ActiveDirectoryContact>, string>.DoWorkDelegate(searchUsersAsync), pQuery);
                    // Runs while the user search is on the worker and replaces the list, so the
                    // user results are appended to fresh group results.
                    _lstAvailableContacts = ActiveDirectoryContactManager.searchGroups(pQuery);
                }
                catch (ArgumentException )
                {
                    _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_INVALIDSEARCHPATTERN, GUIKnightRiderType.BACKWARD);
                }
                catch (Exception )
                {
                    _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_SEARCHFAILED, GUIKnightRiderType.BACKWARD);
                }
            }
            // Cleared on every path, errors and short queries included, so a waiting completion
            // does not poll forever.
            _blnSearchingForGroups = false;
        }

        protected List<ActiveDirectoryContact> searchUsersAsync(String pQuery)
        {
            return ActiveDirectoryContactManager.searchUsers(pQuery);
        }

        /// <summary>
        /// pExtra is the search id passed to executeOnComplete. A failed user search only shows a
        /// message, and the group results are not displayed.
        /// </summary>
        protected void searchUsersComplete(List<ActiveDirectoryContact> pResult, Exception pEx, String pExtra)
        {
            if (pEx != null)
            {
                if (pEx is ArgumentException)
                {
                    _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_INVALIDSEARCHPATTERN, GUIKnightRiderType.BACKWARD);
                }
                else
                {
                    _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVEDIRECTORYADDRESSBOOK_SEARCHFAILED, GUIKnightRiderType.BACKWARD);
                }
            }
            else
            {
                // Polls every 50 ms until the group search has cleared the flag, so the user
                // results join a complete group list.
                while (_blnSearchingForGroups)
                {
                    Thread.Sleep(50);
                };
                if (pExtra != _intSearchId.ToString())
                {
                    return;
                }
                _lstAvailableContacts.AddRange(pResult);
                _lstAvailableContacts.Sort();
                _GuiInterface.ClearMessage();
                _GuiInterface.SetAvailableContacts(_lstAvailableContacts);
            }
        }

        private void btnCancel_Clicked()
        {
            _GuiInterface.Close();
        }
        #endregion
    }
}
