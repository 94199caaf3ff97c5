/*
 * Drives a wizard dialog that adds an account for the current Windows user. On load it pre-fills
 * the user's name and email from a directory search, and it checks the typed email's account
 * status after a one-second pause in typing. Pipe tasks are sent asynchronously, and their
 * handlers update the dialog when the responses come back. The shared field _objAccountStatus is
 * set by the status response, and it decides what Continue does: join an existing or invited
 * account, or hand over to the create-workspace wizard. Every event hooked up in initialise is
 * unhooked again when the dialog closes.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeTasks;
using Utilities;
using Utilities.ErrorReporting;
using Utilities.Interfaces;
using BelnoZo.Business.Pipe;
using System.Timers;
using System.Xml;

namespace BelnoZo.Presentation
{

    /// <summary>
    /// Presenter for the Kerberos add-account dialog. It talks to the view only through
    /// IKerberosAddAccountWizard, and it receives optional preset values through
    /// KerberosAddAccountWizardFormInfo.
    /// </summary>
    public class KerberosAddAccountWizardController : BaseController<IKerberosAddAccountWizard, KerberosAddAccountWizardFormInfo>
    {
        /// <summary>
        /// One-shot debounce timer for email lookups. It is replaced on each valid edit, and the
        /// earlier one is disposed so that only the latest edit triggers a lookup.
        /// </summary>
        private System.Timers.Timer _tmrEmailAddressCheck;
        /// <summary>
        /// Last status resolved for the entered email. btnContinue_Click branches on it, and an
        /// email edit resets it to None.
        /// </summary>
        private GUIAccountStatus _objAccountStatus;
        /// <summary>
        /// Set just before handing over to the create-workspace wizard, so that closing this dialog
        /// does not exit the application when no accounts exist yet.
        /// </summary>
        private bool _blnContinueCreateNewAccount = false;
        /// <summary>
        /// True when the form info supplied a status. From then on, email edits are ignored, so the
        /// preset status is never reset or re-checked.
        /// </summary>
        private bool _blnHasInitialData = false;

        /// <summary>
        /// Both constructors only forward to the base class; event wiring happens in initialise.
        /// </summary>
        public KerberosAddAccountWizardController(IKerberosAddAccountWizard pGuiInterface) : base(pGuiInterface) { }
        public KerberosAddAccountWizardController(IKerberosAddAccountWizard pGuiInterface, KerberosAddAccountWizardFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        /// <summary>
        /// Subscribes every view event this controller handles. _GuiInterface_closed removes each
        /// one again, so any event added here needs a matching removal there.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.continueClicked += new ClickEventHandler(btnContinue_Click);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.emailChanged += new genericEventHandler<string>(_GuiInterface_emailChanged);
            _GuiInterface.retryClicked += new ClickEventHandler(_GuiInterface_retryClicked);
            _GuiInterface.retryAccountSearchClicked += new ClickEventHandler(_GuiInterface_retryAccountSearchClicked);
            _GuiInterface.resendInvitationClicked += new ClickEventHandler(_GuiInterface_resendInvitationClicked);
            _GuiInterface.resendConfirmationMailClicked += new ClickEventHandler(_GuiInterface_resendConfirmationMailClicked);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Runs once when the dialog closes. It detaches all view handlers and may shut the
        /// application down.
        /// </summary>
        void _GuiInterface_closed(IForm sender)
        {
            // Removing a newly built delegate works because delegates compare equal when their
            // target and method match, so this detaches the instance added in initialise.
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.continueClicked -= new ClickEventHandler(btnContinue_Click);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.emailChanged -= new genericEventHandler<string>(_GuiInterface_emailChanged);
            _GuiInterface.retryClicked -= new ClickEventHandler(_GuiInterface_retryClicked);
            _GuiInterface.retryAccountSearchClicked -= new ClickEventHandler(_GuiInterface_retryAccountSearchClicked);
            _GuiInterface.resendInvitationClicked -= new ClickEventHandler(_GuiInterface_resendInvitationClicked);
            _GuiInterface.resendConfirmationMailClicked -= new ClickEventHandler(_GuiInterface_resendConfirmationMailClicked);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);

            // With no accounts at all, closing the wizard leaves nothing to run, so the app exits.
            // AddNewAccount sets the flag first, so it can close the dialog without triggering
            // this exit.
            if (AccountFactory.GetAll().Count == 0 && !_blnContinueCreateNewAccount)
            {
                GUIManager.exit(false);
            }        
        }

        /// <summary>
        /// Fills the dialog from the form info and the directory, then shows it. SearchUser may
        /// overwrite the email and names copied from the form info.
        /// </summary>
        void _GuiInterface_load()
        {
            // Starts from a blank status so that the view and the field agree even when the form
            // info gives none.
            _objAccountStatus = GUIAccountStatus.None;
            _GuiInterface.SetAccountStatus(_objAccountStatus);

            // A preset status means the caller already knows the account state. The flag set here
            // blocks _GuiInterface_emailChanged from resetting it later.
            if (_FormInfo.AccountStatus != GUIAccountStatus.None)
            {
                _blnHasInitialData = true;
                _objAccountStatus = _FormInfo.AccountStatus;
                _GuiInterface.SetAccountStatus(_FormInfo.AccountStatus);
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Valid);
            }

            if (_FormInfo.EmailAddress != null)
            {
                _GuiInterface.SetEmailAddress(_FormInfo.EmailAddress);
            }

            if (_FormInfo.FirstName != null)
            {
                _GuiInterface.SetFirstName(_FormInfo.FirstName);
            }

            if (_FormInfo.LastName != null)
            {
                _GuiInterface.SetLastName(_FormInfo.LastName);
            }

            // The Windows logon name is used both for display and as the directory search key.
            _GuiInterface.SetUsername(Environment.UserName);

            _GuiInterface.SetValidationStatus(GUIValidationStatus.Neutral);
            _GuiInterface.SetConnected(true);

            SearchUser();

            _GuiInterface.activate();
        }

        /// <summary>
        /// Clears the earlier error before searching again, so a successful retry leaves no stale
        /// message on screen.
        /// </summary>
        void _GuiInterface_retryAccountSearchClicked()
        {
            _GuiInterface.ClearMessage();
            SearchUser();
        }

        /// <summary>
        /// Looks the current Windows user up in the directory and fills in their email and names.
        /// The connected state reflects whether the search threw.
        /// </summary>
        private void SearchUser()
        {
            try
            {
                List<ActiveDirectoryContact> users = ActiveDirectoryContactManager.searchUsers(Environment.UserName, true);
                _GuiInterface.SetConnected(true);                
                
                bool blnFoundUser = false;
                
                // Only an exact, case-sensitive match on Name counts, and the loop stops at the
                // first one.
                foreach (ActiveDirectoryContact user in users){
                    if (user.Name.Equals(Environment.UserName))
                    {
                        blnFoundUser = true;
                        _GuiInterface.SetEmailAddress(user.Email);
                        _GuiInterface.SetFirstName(user.GivenName);
                        // A middle name is put before the surname. For example, middle "van" and
                        // surname "Berg" give "van Berg"; with no middle name the result is just
                        // "Berg".
                        string strLastName = (string.IsNullOrEmpty(user.MiddleName)) ? user.Surname : user.MiddleName + " " + user.Surname; 
                        _GuiInterface.SetLastName(strLastName);
                        break;
                    }
                }

                // An empty result and a result without an exact match both show the same "no email
                // found" message. The fields keep whatever values they had before.
                if (users.Count == 0 || !blnFoundUser)
                {
                    _GuiInterface.SetMessage(GUIMessageCode.NoEmailAddressForUserFound, GUIKnightRiderType.Error);
                }
            }
            catch (Exception)
            {
                _GuiInterface.SetConnected(false);
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Error);
                _GuiInterface.SetMessage(GUIMessageCode.UserSearchFailed, GUIKnightRiderType.Error);
            }
        }

        /// <summary>
        /// Sends a resend-confirmation request for the email now in the field. The result is shown
        /// later by objResendConfirmationEmailPipeTask_OnPipeMsgHandled.
        /// </summary>
        void _GuiInterface_resendConfirmationMailClicked()
        {
            _GuiInterface.SetMessage(GUIMessageCode.ResendingConfirmationMailInProgress, GUIKnightRiderType.None);

            ResendConfirmationEmailPipeTask objResendConfirmationEmailPipeTask = new ResendConfirmationEmailPipeTask(_GuiInterface.GetEmailAddress());
            objResendConfirmationEmailPipeTask.OnPipeMsgHandled += new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(objResendConfirmationEmailPipeTask_OnPipeMsgHandled);
            objResendConfirmationEmailPipeTask.SendAsync();
        }

        /// <summary>
        /// Same pattern as the confirmation resend, but for an invitation mail. The outcome is
        /// handled in objResendInvitePipeTask_OnPipeMsgHandled.
        /// </summary>
        void _GuiInterface_resendInvitationClicked()
        {
            _GuiInterface.SetMessage(GUIMessageCode.ResendingInviteInProgress, GUIKnightRiderType.None);

            ResendInvitePipeTask objResendInvitePipeTask = new ResendInvitePipeTask(_GuiInterface.GetEmailAddress());
            objResendInvitePipeTask.OnPipeMsgHandled += new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(objResendInvitePipeTask_OnPipeMsgHandled);
            objResendInvitePipeTask.SendAsync();
        }

        /// <summary>
        /// Runs the status lookup again for the current email, without waiting for the debounce
        /// timer.
        /// </summary>
        void _GuiInterface_retryClicked()
        {
            GetAccountStatus();
        }

        /// <summary>
        /// Acts only on AccountExists, AccountInvited and AccountNew. For any other status, such as
        /// AccountPending, AccountUnconfirmed or None, Continue does nothing.
        /// </summary>
        void btnContinue_Click()
        {
            switch (_objAccountStatus)
            {
                case GUIAccountStatus.AccountExists:
                {
                    AddExistingAccount();
                    break;
                }
                case GUIAccountStatus.AccountInvited:
                {
                    AddExistingAccount();
                    break;
                }
                case GUIAccountStatus.AccountNew:
                {
                    // Must be set before AddNewAccount closes the dialog, because the closed
                    // handler reads it to decide whether to exit the app.
                    _blnContinueCreateNewAccount = true;
                    AddNewAccount();
                    break;
                }
            }
        }

        void btnCancel_Click()
        {
            _GuiInterface.Close();
        }
        
        void _GuiInterface_emailChanged(string pValue)
        {
            // With a preset status from the form info, edits change nothing and no lookup is
            // started.
            if (_blnHasInitialData) return;

            _GuiInterface.SetValidationStatus(GUIValidationStatus.Neutral);            
            _objAccountStatus = GUIAccountStatus.None;
            _GuiInterface.SetAccountStatus(_objAccountStatus);

            // An empty field is marked as an error right away. It returns before the timer code,
            // so any pending lookup timer is left as it is.
            if (string.IsNullOrEmpty(pValue))
            {
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Error);
                return;
            }

            // Disposing the earlier timer stops its pending check. An edit to an invalid address
            // therefore also cancels a lookup that was still waiting.
            if (_tmrEmailAddressCheck != null)
            { 
                _tmrEmailAddressCheck.Dispose();            
            }

            if (EmailValidator.Validate(pValue))
            {
                _tmrEmailAddressCheck = new System.Timers.Timer();
                // AutoReset false makes the timer fire once, 1000 ms after the last valid edit.
                _tmrEmailAddressCheck.AutoReset = false;
                _tmrEmailAddressCheck.Interval = 1000;
                _tmrEmailAddressCheck.Elapsed += new ElapsedEventHandler(_tmrEmailAddressCheck_Elapsed);
                _tmrEmailAddressCheck.Start();
            }
            else
            {
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Invalid);
            }
        }

        /// <summary>
        /// Debounce expiry. The handler detaches itself before the lookup so that this timer cannot
        /// start a second one.
        /// </summary>
        void _tmrEmailAddressCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            _tmrEmailAddressCheck.Elapsed -= new ElapsedEventHandler(_tmrEmailAddressCheck_Elapsed);
            GetAccountStatus();
        }

        /// <summary>
        /// Sends an asynchronous account-status request for whatever the email field holds at this
        /// moment. Validation is set to Neutral while the request is pending.
        /// </summary>
        private void GetAccountStatus()
        {
            GetAccountStatusPipeTask objGetAccountStatusPipeTask = new GetAccountStatusPipeTask(_GuiInterface.GetEmailAddress());
            objGetAccountStatusPipeTask.OnPipeMsgHandled += new BasePipeTask<GetAccountStatusPipeMsgResponse>.PipeMsgHandledEventHandler(objGetAccountStatusPipeTask_OnPipeMsgHandled);
            _GuiInterface.SetValidationStatus(GUIValidationStatus.Neutral);
            objGetAccountStatusPipeTask.SendAsync();
        }

        /// <summary>
        /// Maps the server's status reply for an email onto the wizard state and the resend
        /// buttons. The handler detaches itself, so each task is handled once.
        /// </summary>
        void objGetAccountStatusPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<GetAccountStatusPipeMsgResponse> e)
        {
            ((GetAccountStatusPipeTask)sender).OnPipeMsgHandled -= new BasePipeTask<GetAccountStatusPipeMsgResponse>.PipeMsgHandledEventHandler(objGetAccountStatusPipeTask_OnPipeMsgHandled);

            // No email in the reply means the lookup could not resolve. An error message is shown
            // only when the code is not NoError; the field is marked invalid either way.
            if (String.IsNullOrEmpty(e.Response.Email))
            {
                if (e.Response.Code != (int)LogCode.NoError)
                {
                    _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Error, e.Response.Description);
                }

                _GuiInterface.SetValidationStatus(GUIValidationStatus.Invalid);

                return;
            }

            if (e.Response.Email.ToLower().Equals(_GuiInterface.GetEmailAddress().ToLower()))
            {
                if (e.Response.Success)
                {
                    switch (e.Response.Status)
                    {
                        // Pending and Invited both enable the resend-invitation button. Only
                        // Invited leads to a status that Continue acts on.
                        case "Pending":
                        {
                            _GuiInterface.SetAllowResendInvitationMail(true);
                            _objAccountStatus = GUIAccountStatus.AccountPending;
                            break;
                        }
                        case "Existing":
                        {
                            _objAccountStatus = GUIAccountStatus.AccountExists;
                            break;
                        }
                        case "New":
                        {
                            // A new account can be offered only when both account creation and
                            // workspace creation are enabled. Otherwise the email is rejected, and
                            // the reason shown depends on the branding.
                            if (Settings.EnableAccountCreation && Settings.EnableWorkspaceCreation)
                            {
                                _objAccountStatus = GUIAccountStatus.AccountNew;
                                break;
                            }

                            _GuiInterface.SetValidationStatus(GUIValidationStatus.Invalid);

                            // For this one branding ID the message says creation is prohibited.
                            // Every other branding is told that the account does not exist.
                            if(Settings.BrandingID.Equals("MCK"))
                            {
                                _GuiInterface.SetMessage(LogCode.AccountCreationProhibited, GUIKnightRiderType.Error);
                            }
                            else
                            {
                                _GuiInterface.SetMessage(LogCode.AccountDoesNotExist, GUIKnightRiderType.Error);
                            }
                            return;
                        }
                        // An expired confirmation enables the resend-confirmation button and sets
                        // a status that Continue ignores.
                        case "ConfirmationExpired":
                        {
                            _GuiInterface.SetAllowResendConfirmationMail(true);
                            _objAccountStatus = GUIAccountStatus.AccountUnconfirmed;
                            break;
                        }
                        case "Invited":
                        {
                            _GuiInterface.SetAllowResendInvitationMail(true);
                            _objAccountStatus = GUIAccountStatus.AccountInvited;
                            break;
                        }
                        // Same rejection path as "New" when creation is disabled. It returns
                        // before the status is applied, so the status stays as the last edit left
                        // it.
                        case "AccountCreationDisabled":
                        {
                            _GuiInterface.SetValidationStatus(GUIValidationStatus.Invalid);
                                
                            if(Settings.BrandingID.Equals("MCK"))
                            {
                                _GuiInterface.SetMessage(LogCode.AccountCreationProhibited, GUIKnightRiderType.Error);
                            }
                            else
                            {
                                _GuiInterface.SetMessage(LogCode.AccountDoesNotExist, GUIKnightRiderType.Error);
                            }
                            return;
                        }
                        // An unknown status string leaves _objAccountStatus unchanged, yet the
                        // email is still marked Valid below.
                        default:
                        {
                            break;
                        }
                    }
                    _GuiInterface.SetAccountStatus(_objAccountStatus);
                    _GuiInterface.SetValidationStatus(GUIValidationStatus.Valid);
                    return;    
                }

                // A matching email with an unsuccessful reply is marked invalid without any
                // message.
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Invalid);
            }
        }

        /// <summary>
        /// Passes the entered details to the create-workspace wizard, shows it, then closes this
        /// dialog. _blnContinueCreateNewAccount, set by the caller, keeps that close from exiting
        /// the app.
        /// </summary>
        private void AddNewAccount()
        {
            string strEmailAddress = _GuiInterface.GetEmailAddress();
            string strFirstName = _GuiInterface.GetFirstName();
            string strLastName = _GuiInterface.GetLastName();

            // The two string.Empty arguments are passed positionally; the current status is
            // forwarded unchanged.
            AddAccountWizardCreateWorkspaceFormInfo objFormInfo = new AddAccountWizardCreateWorkspaceFormInfo(strEmailAddress,string.Empty,strFirstName,strLastName,string.Empty,_objAccountStatus);
            GUIManager.show(objFormInfo);

            _GuiInterface.Close();
        }

        /// <summary>
        /// Starts the server-side join for an existing or invited account. If an account with this
        /// email is already known locally, it returns without any request or message.
        /// </summary>
        private void AddExistingAccount()
        {
            Account objAccount = AccountFactory.getByEmail(_GuiInterface.GetEmailAddress());
            
            if (objAccount != null) return;

            _GuiInterface.SetMessage(GUIMessageCode.AddingExistingAccountWait, GUIKnightRiderType.None);

            AddExistingAccountPipeTask objTask = new AddExistingAccountPipeTask(_GuiInterface.GetEmailAddress(), String.Empty);
            objTask.OnPipeMsgHandled += new BasePipeTask<AddExistingAccountPipeMsgResponse>.PipeMsgHandledEventHandler(_objAddExistingAccountPipeTask_OnPipeMsgHandled);
            objTask.SendAsync();
        }

        /// <summary>
        /// Handles an account-confirmed check. A confirmed account is logged on; otherwise,
        /// depending on the days left until confirmation expiry, the expired form or the
        /// confirmation form is shown, followed by the dashboard.
        /// </summary>
        void objTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<CheckAccountConfirmedPipeMsgResponse> e)
        {
            ((CheckAccountConfirmedPipeTask)sender).OnPipeMsgHandled -= new BasePipeTask<CheckAccountConfirmedPipeMsgResponse>.PipeMsgHandledEventHandler(objTask_OnPipeMsgHandled);
            Account objAccount = ((CheckAccountConfirmedPipeTask)sender).Account;

            if (objAccount.Confirmed)
            {
                AccountTask.getInstance().logonAccount(objAccount);
            }
            else
            {
                // TimeSpan.Days truncates toward zero, so an expiry half a day in the past gives 0
                // days. That case takes the confirmation branch with 0 days instead of the expired
                // one.
                TimeSpan objTimeSpan = objAccount.ConfirmationExpiryDate.Subtract(DateTime.Now);

                if (objTimeSpan.Days < 0)
                {
                    GUIManager.show(new AccountExpiredFormInfo(objAccount));
                }
                else
                {
                    GUIManager.show(new AccountConfirmationFormInfo(objAccount, objTimeSpan.Days));
                }

                GUIManager.show(new DashboardFormInfo());
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Turns a successful add-existing reply into local cache entries, logs the account on and
        /// moves to workspace import. Failure codes are mapped to user messages.
        /// </summary>
        void _objAddExistingAccountPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<AddExistingAccountPipeMsgResponse> e)
        {
            ((AddExistingAccountPipeTask)sender).OnPipeMsgHandled -= new BasePipeTask<AddExistingAccountPipeMsgResponse>.PipeMsgHandledEventHandler(_objAddExistingAccountPipeTask_OnPipeMsgHandled);

            if (e.Response.Success)
            {
                _GuiInterface.SetMessage(GUIMessageCode.AddingExistingAccountSuccessful, GUIKnightRiderType.None);

                try
                {
                    // The reply body holds the account itself plus a Workspaces/Workspace list,
                    // and every item below is built from it.
                    Account objAccount = AccountFactory.createFromXml(e.Response.Body);

                    XmlNodeList objXmlNodeList = e.Response.Body.SelectNodes("Workspaces/Workspace");
                    List<Workspace> workspaceList = new List<Workspace>();
                    List<User> userList = new List<User>();
                    List<LocalReplica> localReplicaList = new List<LocalReplica>();
                    List<Acl> aclList = new List<Acl>();

                    foreach (XmlNode objWorkspaceXmlNode in objXmlNodeList)
                    {
                        // Workspaces already known by name are reused. Only new ones go into
                        // workspaceList, which limits which workspaces get their users and
                        // replicas loaded and saved.
                        Workspace objWorkspace = WorkspaceFactory.getByName(objWorkspaceXmlNode.SelectSingleNode("WorkspaceName").InnerText);

                        if (objWorkspace == null)
                        {
                            objWorkspace = WorkspaceFactory.createFromXml(objWorkspaceXmlNode);
                            workspaceList.Add(objWorkspace);
                        }

                        // Each workspace in the reply gets a new ACL for this account. It starts
                        // as Invited and is upgraded only if a workspace key can be copied.
                        Acl objACL = AclFactory.Create();
                        objACL.AccountID = objAccount.ID;
                        objACL.WorkspaceID = objWorkspace.ID;
                        objACL.Status = AclState.Invited;

                        // For an initialized workspace, the key is copied from the logged-on
                        // account with the highest permissions there, and the ACL becomes
                        // Confirmed. With no such account, the ACL stays Invited and the case is
                        // reported.
                        if (objWorkspace.Initialized)
                        {
                            Account objAccountWithHighestPermission = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace);
                            if (objAccountWithHighestPermission != null)
                            {
                                Acl objACLWithHighestPermission = AclFactory.getByAccountAndWorkspace(objAccountWithHighestPermission, objWorkspace);
                                objACL.WorkspaceKey = objACLWithHighestPermission.WorkspaceKey;
                                objACL.Status = AclState.Confirmed;
                            }
                            else
                            {
                                Utilities.ErrorReporting.ErrorReporter.report(LogCode.GuiError, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + objWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!", true);
                            }
                        }

                        aclList.Add(objACL);
                    }

                    // Users and local replicas are fetched only for the newly created workspaces
                    // gathered above.
                    for (int i = 0; i < workspaceList.Count; i++)
                    {
                        userList.AddRange(UserFactory.getByWorkspace(workspaceList[i]));
                        localReplicaList.Add(LocalReplicaFactory.getByWorkspace(workspaceList[i]));
                    }

                    //SAVE IN CACHE
                    UserFactory.Update(userList);
                    // Cache writes run in this order: users, replicas, workspaces, account, ACLs.
                    // The account is logged on only after all of them succeed.
                    LocalReplicaFactory.Update(localReplicaList);
                    WorkspaceFactory.Update(workspaceList);
                    AccountFactory.Update(objAccount);
                    AclFactory.Update(aclList);

                    //LOG ON ACCOUNT
                    AccountTask.getInstance().logonAccount(objAccount);
                    
                    // The import step gets the new account with AccountExists as its status,
                    // whether the lookup returned Existing or Invited.
                    GUIManager.show(new AddExistingAccountWizardImportWorkspacesFormInfo(objAccount, GUIAccountStatus.AccountExists));
                    _GuiInterface.ClearMessage();
                    _GuiInterface.Close();
                }
                catch (Exception Ex)
                {
                    _GuiInterface.SetMessage(LogCode.GuiAddingExistingAccountFailed, GUIKnightRiderType.Error);
                    ErrorReporter.report(LogCode.GuiAddingExistingAccountFailed, "Failed to add existing account.", Ex);
                    return;
                }
            }
            else
            {
                // A not-invited code gets its own message. DatabaseOperationFailed and
                // NotAuthorisedForDatabaseAction both show the not-authorised message. These three
                // codes return without reporting.
                if (e.Response.Code == (int)LogCode.WorkspaceAccountNotInvitedToWorkspace)
                {
                    _GuiInterface.SetMessage(LogCode.AddAccountWizardHasNoWorkspacePermissions, GUIKnightRiderType.Error);
                    return;
                }
                else if (e.Response.Code == (int)LogCode.DatabaseOperationFailed)
                {
                    _GuiInterface.SetMessage(LogCode.NotAuthorisedForDatabaseAction, GUIKnightRiderType.Error);
                    return;
                }
                else if (e.Response.Code == (int)LogCode.NotAuthorisedForDatabaseAction)
                {
                    _GuiInterface.SetMessage(LogCode.NotAuthorisedForDatabaseAction, GUIKnightRiderType.Error);
                    return;    
                }
                
                // Any other failure code is reported together with the server's code and
                // description, then a generic error is shown.
                ErrorReporter.report(LogCode.GuiAddingExistingAccountError, "Error while Adding Existing account." + Environment.NewLine
                            + "Response Code: " + e.Response.Code + Environment.NewLine
                            + "Description: " + e.Response.Description, false);

                _GuiInterface.SetMessage(LogCode.GuiAddingExistingAccountError, GUIKnightRiderType.Error);
            }
        }

        /// <summary>
        /// On failure, the error is reported and the resend-invitation button is enabled again for
        /// another try. On success it is disabled so the mail is not sent twice.
        /// </summary>
        private void objResendInvitePipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<DefaultPipeMsgResponse> e)
        {
            ((ResendInvitePipeTask)sender).OnPipeMsgHandled -= new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(objResendInvitePipeTask_OnPipeMsgHandled);

            if (!e.Response.Success)
            {
                ErrorReporter.report(LogCode.GuiFailedResendInvitation, "Error while sending re-invite mail." + Environment.NewLine
                            + "Response Code: " + e.Response.Code + Environment.NewLine
                            + "Description: " + e.Response.Description, false);


                _GuiInterface.SetMessage(LogCode.GuiFailedResendInvitation, GUIKnightRiderType.Error);
                _GuiInterface.SetAllowResendInvitationMail(true);
                return;
            }

            _GuiInterface.SetMessage(GUIMessageCode.ResendInvitationSuccessful, GUIKnightRiderType.Success);
            _GuiInterface.SetAllowResendInvitationMail(false);
        }

        /// <summary>
        /// Mirrors the invitation handler for confirmation mails: failure keeps the resend button
        /// available, and success disables it.
        /// </summary>
        private void objResendConfirmationEmailPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<DefaultPipeMsgResponse> e)
        {
            ((ResendConfirmationEmailPipeTask)sender).OnPipeMsgHandled -= new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(objResendConfirmationEmailPipeTask_OnPipeMsgHandled);

            if (!e.Response.Success)
            {
                ErrorReporter.report(LogCode.GuiFailResendConfirmation, "Error while sending confirmation mail." + Environment.NewLine
                            + "Response Code: " + e.Response.Code + Environment.NewLine
                            + "Description: " + e.Response.Description, false);

                _GuiInterface.SetMessage(LogCode.GuiFailResendConfirmation, GUIKnightRiderType.Error);
                _GuiInterface.SetAllowResendConfirmationMail(true);
                return;
            }

            _GuiInterface.SetMessage(GUIMessageCode.MailResendSuccessful, GUIKnightRiderType.Success);
            _GuiInterface.SetAllowResendConfirmationMail(false);
        }

        /// <summary>
        /// Write-only hook for subclasses. It sets only the field, without updating the view, yet
        /// the value still decides what Continue does.
        /// </summary>
        protected virtual GUIAccountStatus AccountStatus
        {
            set { _objAccountStatus = value; }
        }
    }
}
