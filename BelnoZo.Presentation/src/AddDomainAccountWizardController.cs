/*
 * Runs a wizard that adds a domain account by chaining asynchronous API calls, each answered in
 * its own handler. On load it fills the form from the passed form info and settings, then asks the
 * API for the account's status and keeps the result in _objAccountStatus, which the continue
 * button acts on. A new account is created and then logged on, while an existing one is logged on
 * directly; both paths go on to fetch account info and then the fileserver list. From that list it
 * builds workspaces, ACLs and local replicas, logs the account on, proposes drive mappings and
 * opens the next window. Handlers are wired in initialise and removed when the form closes, and
 * _blnAddingAccount keeps a second add from starting while one is running.
 */
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Presentation.FormInfo;
using System;
using System.Xml;
using BelnoZo.Presentation.Interfaces;
using Utilities.ErrorReporting;
using System.Collections.Generic;
using BelnoZo.Branding;
using System.Linq;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Controller for the add-domain-account form, driven entirely by the form's events and by API
    /// task callbacks.
    /// </summary>
    public class AddDomainAccountWizardController : BaseController<IAddDomainAccountWizard, AddDomainAccountWizardFormInfo>
    {

        /// <summary>
        /// The status the continue button dispatches on. It is set from the form info on load or
        /// from the check-status response, and NotSet makes continue run the status check again.
        /// </summary>
        private GUIAccountStatus _objAccountStatus = GUIAccountStatus.NotSet;

        /// <summary>
        /// True when the form info already carried an account status. getAccountStatus then returns
        /// without calling the API, so the preset status is never overwritten by a fresh check.
        /// </summary>
        private bool _blnHasInitialData = false;

        /// <summary>
        /// Guards AddExistingAccount against running twice. It is set on entry and cleared when
        /// logon fails or when the account-info response has been handled.
        /// </summary>
        private bool _blnAddingAccount = false;

        public AddDomainAccountWizardController(IAddDomainAccountWizard pGuiInterface) : base(pGuiInterface)
        {
        }

        public AddDomainAccountWizardController(IAddDomainAccountWizard pGuiInterface, AddDomainAccountWizardFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
        }

        /// <summary>
        /// Subscribes every form event that the closed handler later removes. If the service
        /// monitor reports the API as not available, a message is shown right away, but the form
        /// still loads normally.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.continueClicked += new ClickEventHandler(btnContinue_Click);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.retryClicked += _GuiInterface_retryClicked;
            _GuiInterface.searchAccountClicked += _GuiInterface_searchAccountClicked;
            _GuiInterface.closed += _GuiInterface_closed;

            if (ServiceMonitorAdapter.getInstance().getStatus(Service.API) == AvailabilityStatus.NotAvailable)
            {
                _GuiInterface.SetMessage(LogCode.APINotAvailable, GUIKnightRiderType.On);
            }
        }

        /// <summary>
        /// Removes the same handlers that initialise added, plus the logged-on handler that the
        /// fileserver handler attaches.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.continueClicked -= new ClickEventHandler(btnContinue_Click);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.retryClicked -= _GuiInterface_retryClicked;
            _GuiInterface.searchAccountClicked -= _GuiInterface_searchAccountClicked;
            _GuiInterface.closed -= _GuiInterface_closed;
            AccountTask.getInstance().AccountLoggedOnEvent -= new AccountLogedOn(AddAccountWizardController_AccountLogedOnEvent);

            // When no accounts exist after the wizard closes, for example when it is cancelled on
            // first use, the application exits.
            if (AccountFactory.GetAll().Count == 0)
            {
                GUIManager.exit(false);
            }
        }

        private void _GuiInterface_load()
        {
            // The status is reset to NotSet first so nothing from an earlier showing remains; a
            // status carried in the form info then replaces it below.
            _objAccountStatus = GUIAccountStatus.NotSet;
            _GuiInterface.SetAccountStatus(_objAccountStatus);

            if (this.MyFormInfo.AccountStatus != GUIAccountStatus.NotSet)
            {
                _blnHasInitialData = true;
                _objAccountStatus = this.MyFormInfo.AccountStatus;
                _GuiInterface.SetAccountStatus(this.MyFormInfo.AccountStatus);

                //We should be connected by now, set this status so we don't re-validate the
                //credential of the initial data
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Complete);
            }

            if (this.MyFormInfo.EmailAddress != null)
            {
                _GuiInterface.SetEmailAddress(this.MyFormInfo.EmailAddress);
            }

            if (this.MyFormInfo.DomainUsername != null)
            {
                _GuiInterface.SetUsername(this.MyFormInfo.DomainUsername);
            }
            else
            {
                // With no username in the form info, the Windows user name of the current session
                // is prefilled.
                _GuiInterface.SetUsername(Environment.UserName);
            }

            if (this.MyFormInfo.Password != null)
            {
                _GuiInterface.SetPassword(this.MyFormInfo.Password);
            }

            // Under IWA, computer credentials are used and the status check starts at once; with
            // initial data that check returns immediately. Under Basic the form stays unconnected
            // until the user's credentials pass a check.
            if (Settings.AuthenticationType == AuthenticationType.IWA)
            {
                _GuiInterface.SetUseComputerCredentials(true);
                _GuiInterface.SetConnected(true);

                this.getAccountStatus();
            }
            else if (Settings.AuthenticationType == AuthenticationType.Basic)
            {
                _GuiInterface.SetUseComputerCredentials(false);
                _GuiInterface.SetConnected(false);
            }

            // Initial data forces the connected state even under Basic, where the branch above has
            // just cleared it.
            if (_blnHasInitialData)
            {
                _GuiInterface.SetConnected(true);
            }


            _GuiInterface.activate();
        }

        /// <summary>
        /// Clears any earlier message before starting a fresh status check.
        /// </summary>
        private void _GuiInterface_searchAccountClicked()
        {
            _GuiInterface.ClearMessage();
            getAccountStatus();
        }

        private void _GuiInterface_resendConfirmationMailClicked()
        {
            _GuiInterface.SetMessage(GUIMessageCode.ResendConfirmationMailText, GUIKnightRiderType.Off);
            IApiTask<ResendConfirmationEmailApiResponse> objApiTask = ApiTaskFactory.getInstance().CreateResendConfirmationEmailApiTask(_GuiInterface.GetEmailAddress());
            objApiTask.OnApiMsgHandled += new BaseApiTask<ResendConfirmationEmailApiResponse>.ApiMsgHandledEventHandler(objApiTask_OnApiMsgHandled);
            objApiTask.sendAsync();
        }

        private void objApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<ResendConfirmationEmailApiResponse> e)
        {
            IApiTask<ResendConfirmationEmailApiResponse> iTask = sender as IApiTask<ResendConfirmationEmailApiResponse>;
            if (iTask != null)
            {
                iTask.OnApiMsgHandled -= new BaseApiTask<ResendConfirmationEmailApiResponse>.ApiMsgHandledEventHandler(objApiTask_OnApiMsgHandled);
            }

            if (e.Response.Success == false)
            {
                ErrorReporter.report(LogCode.ResendConfirmationMailResponded, string.Format("Error while sending confirmation mail.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message));
                _GuiInterface.SetMessage(LogCode.ResendConfirmationMailResponded, GUIKnightRiderType.On);
                _GuiInterface.SetAllowResendConfirmationMail(true);
                return;
            }
            _GuiInterface.SetMessage(GUIMessageCode.ResendConfirmationMailResponded, GUIKnightRiderType.Green);
            _GuiInterface.SetAllowResendConfirmationMail(false);
        }

        /// <summary>
        /// Starts another status check; unlike the search button, the current message is left in
        /// place.
        /// </summary>
        private void _GuiInterface_retryClicked()
        {
            getAccountStatus();
        }

        private void btnContinue_Click()
        {
            // Exists and Existing both take the existing-account path; Existing is what an
            // "Invited" response maps to. NotSet runs the status check, while Pending and
            // ConfirmationExpired match no case, so continue does nothing for them.
            switch (_objAccountStatus)
            {
                case GUIAccountStatus.Exists:
                case GUIAccountStatus.Existing:
                    AddExistingAccount();
                    break;

                case GUIAccountStatus.New:
                    AddNewAccount();
                    break;

                case GUIAccountStatus.NotSet:
                    _GuiInterface.ClearMessage();
                    getAccountStatus();
                    break;
            }
        }

        private void btnCancel_Click()
        {
            this._GuiInterface.Close();
        }

        /// <summary>
        /// Starts the status check whose answer arrives in
        /// objCheckAccountStatusTask_OnApiMsgHandled. Only the displayed status is reset to NotSet
        /// here; _objAccountStatus keeps its value until a successful answer replaces it.
        /// </summary>
        private void getAccountStatus()
        {
            if (_blnHasInitialData)
            {
                return;
            }

            _GuiInterface.SetValidationStatus(GUIValidationStatus.Validating);
            _GuiInterface.SetAccountStatus(GUIAccountStatus.NotSet);

            IApiTask<CheckAccountStatusApiResponse> objCheckAccountStatusTask = null;

            // IWA sends no credentials. Basic sends the UserName property, which has the domain
            // prefix stripped, together with the typed password.
            if (Settings.AuthenticationType == AuthenticationType.IWA)
            {
                objCheckAccountStatusTask = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask();
            }
            else if (Settings.AuthenticationType == AuthenticationType.Basic)
            {
                objCheckAccountStatusTask = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(UserName, _GuiInterface.GetPassword());
            }
            objCheckAccountStatusTask.OnApiMsgHandled += new BaseApiTask<CheckAccountStatusApiResponse>.ApiMsgHandledEventHandler(objCheckAccountStatusTask_OnApiMsgHandled);
            objCheckAccountStatusTask.sendAsync();
        }

        /// <summary>
        /// Turns the check-status answer into _objAccountStatus and a UI state, detaching itself
        /// from the task first.
        /// </summary>
        private void objCheckAccountStatusTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckAccountStatusApiResponse> e)
        {
            ((IApiTask<CheckAccountStatusApiResponse>)sender).OnApiMsgHandled -= new BaseApiTask<CheckAccountStatusApiResponse>.ApiMsgHandledEventHandler(objCheckAccountStatusTask_OnApiMsgHandled);

            if (e.Response.Success)
            {
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Complete);
                _GuiInterface.SetEmailAddress(e.Response.Email);
                // Maps the server's status text onto the form's enum. "Existing" becomes Exists
                // and "Invited" becomes Existing; any other text leaves _objAccountStatus at its
                // previous value.
                switch (e.Response.AccountStatus)
                {
                    case "Pending":
                        _objAccountStatus = GUIAccountStatus.Pending;
                        break;

                    case "Existing":
                        _objAccountStatus = GUIAccountStatus.Exists;
                        break;

                    case "New":
                        // A new account may be created only when both account and workspace
                        // creation are enabled. Otherwise the form is reset and the handler
                        // returns before the form is marked connected.
                        if (Settings.EnableAccountCreation && Settings.EnableWorkspaceCreation)
                        {
                            _objAccountStatus = GUIAccountStatus.New;
                        }
                        else
                        {
                            // The username is read before Reset and written back after it, so the
                            // typed name survives the reset.
                            string username = _GuiInterface.GetUsername();
                            _GuiInterface.SetValidationStatus(GUIValidationStatus.NoneEntered);
                            _GuiInterface.SetMessage(LogCode.AccountCreationDisabled, GUIKnightRiderType.On);
                            _GuiInterface.Reset();
                            _GuiInterface.SetUsername(username);
                            return;
                        }
                        break;

                    case "ConfirmationExpired":
                        _objAccountStatus = GUIAccountStatus.ConfirmationExpired;
                        break;
                    case "Invited":
                        _objAccountStatus = GUIAccountStatus.Existing;
                        break;
                }

                // Under IWA the wizard continues without a click. For example, an "Existing"
                // answer sets Exists, and btnContinue_Click then starts AddExistingAccount; a
                // "Pending" answer stops here with nothing further happening.
                if (Settings.AuthenticationType == AuthenticationType.IWA)
                {
                    btnContinue_Click();
                    return;
                }
                // Under Basic the user sees the resolved status and presses continue themselves.
                _GuiInterface.SetConnected(true);
                _GuiInterface.SetAccountStatus(_objAccountStatus);
            }
            else
            {
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Error);
                _GuiInterface.SetConnected(false);
                // Every failure leaves the form in Error and unconnected; the status code then
                // chooses the message.
                switch (e.Response.Status)
                {
                    case 3805:
                        // Status 3805 switches the global setting to Basic, so the next status
                        // check sends a username and password; the form turns off computer
                        // credentials and returns to asking for them.
                        Settings.AuthenticationType = AuthenticationType.Basic;
                        _GuiInterface.SetUseComputerCredentials(false);
                        _GuiInterface.SetMessage(GUIMessageCode.JITCredentials, GUIKnightRiderType.On);
                        _GuiInterface.SetValidationStatus(GUIValidationStatus.NoneEntered);
                        break;
                    case 3015:
                        _GuiInterface.SetMessage(GUIMessageCode.LogonInvalidCredentials, GUIKnightRiderType.On);
                        break;
                    case 3801:
                        _GuiInterface.SetMessage(GUIMessageCode.LogonInvalidEmail, GUIKnightRiderType.On);
                        break;
                    case 3806:
                        _GuiInterface.SetMessage(LogCode.LogonEmailNotConfirmed, GUIKnightRiderType.On);
                        break;

                    default:
                        // Unlisted status codes are shown along with a generic text that asks the
                        // user to retry.
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.On, "Unknown error occurred. Please try again, or contact support.");
                        break;
                }
            }
        }

        /// <summary>
        /// Creates an account for the typed email and password; the answer arrives in
        /// objTask_OnApiMsgHandled.
        /// </summary>
        private void AddNewAccount()
        {
            string email = _GuiInterface.GetEmailAddress();
            string password = _GuiInterface.GetPassword();

            _GuiInterface.SetMessage(GUIMessageCode.LogonCreatingAccount, GUIKnightRiderType.Off);
            
            IApiTask<CreateAccountApiResponse> objApiTask = null;

            // Under Basic the raw username field is passed as an extra argument, not the UserName
            // property, so any domain prefix is kept.
            if (Settings.AuthenticationType == AuthenticationType.Basic)
            {
                string username = _GuiInterface.GetUsername();
                // The language is lowercased and the location ID sent as a string; both
                // empty-string arguments and both boolean flags are the same in either branch.
                objApiTask = ApiTaskFactory.getInstance().CreateCreateAccountApiTask(email, password, string.Empty, string.Empty, true, Settings.BrandingID, Settings.Language.ToLower(), Environment.MachineName, Settings.LocationID.ToString(), false, username);
            }
            else
                objApiTask = ApiTaskFactory.getInstance().CreateCreateAccountApiTask(email, password, string.Empty, string.Empty, true, Settings.BrandingID, Settings.Language.ToLower(), Environment.MachineName, Settings.LocationID.ToString(), false);
            
            objApiTask.OnApiMsgHandled += new BaseApiTask<CreateAccountApiResponse>.ApiMsgHandledEventHandler(objTask_OnApiMsgHandled);
            objApiTask.sendAsync();
        }

        /// <summary>
        /// After a successful create, logs the new account on and hands the answer to
        /// Logon_OnApiMsgHandled.
        /// </summary>
        private void objTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CreateAccountApiResponse> e)
        {
            (sender as IApiTask<CreateAccountApiResponse>).OnApiMsgHandled -= new BaseApiTask<CreateAccountApiResponse>.ApiMsgHandledEventHandler(objTask_OnApiMsgHandled);

            if (e.Response.Success == true)
            {
                IApiTask<LogonApiResponse> LogonApiTask;
                if (Settings.AuthenticationType == AuthenticationType.IWA)
                {
                    // IWA logs on by email alone, while Basic sends the email, the password and
                    // the raw username field.
                    LogonApiTask = ApiTaskFactory.getInstance().CreateSSOLogonApiTask(_GuiInterface.GetEmailAddress());
                }
                else
                {
                    LogonApiTask = ApiTaskFactory.getInstance().CreateLogonEmailApiTask(_GuiInterface.GetEmailAddress(), _GuiInterface.GetPassword(), _GuiInterface.GetUsername());
                }
                LogonApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler(Logon_OnApiMsgHandled);
                LogonApiTask.sendAsync();
            }
            else
            {
                // Any exception thrown while setting this message or reporting the error is
                // swallowed, and a second SetMessage follows whatever happens.
                try
                {
                    _GuiInterface.SetMessage(LogCode.AddAccountResponseError, GUIKnightRiderType.On);
                    ErrorReporter.report(LogCode.CreateAccountResponded, string.Format("Error in create new account and fileserver{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message));
                }
                catch
                {
                }
                _GuiInterface.SetMessage(LogCode.CreateAccountResponded, GUIKnightRiderType.On);
            }
        }

        /// <summary>
        /// Second step of the new-account path: a successful logon leads to the account-info
        /// request that both paths share.
        /// </summary>
        private void Logon_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<LogonApiResponse> e)
        {
            (sender as LogonApiTask).OnApiMsgHandled -= new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler(Logon_OnApiMsgHandled);

            if (e.Response.Success == true)
            {
                // The logon token and the form's current username and password go into the
                // account-info request, which ApiResponse_GetAccountInfo handles.
                IApiTask<GetAccountInfoApiResponse> objApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(e.Response.Token, true, MyGui.GetUsername(), MyGui.GetPassword());
                objApiTask.OnApiMsgHandled += new BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler(ApiResponse_GetAccountInfo);
                objApiTask.sendAsync();
            }
            else
            {
                // Failure is handled just as a failed create is, with the same messages and
                // report.
                try
                {
                    _GuiInterface.SetMessage(LogCode.AddAccountResponseError, GUIKnightRiderType.On);
                    ErrorReporter.report(LogCode.CreateAccountResponded, string.Format("Error in create new account and fileserver{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message));
                }
                catch
                {
                }
                _GuiInterface.SetMessage(LogCode.CreateAccountResponded, GUIKnightRiderType.On);
            }
        }

        /// <summary>
        /// Normalises the typed username for the API. "DOMAIN\name" becomes "name", and
        /// "name@domain" becomes "name@DOMAIN". A name with neither character is returned as it is,
        /// and one ending in a backslash becomes empty.
        /// </summary>
        protected virtual string UserName
        {
            get
            {
                string accName = _GuiInterface.GetUsername();
                int i = accName.IndexOf('\\');
                if (i >= 0 && accName.Length > i)
                {
                    return accName.Substring(i + 1);
                }
                else if (accName.Contains("@"))
                {
                    //this is upn and must match up with the azure oauth endpoint	
                    string[] p = accName.Split(new char[] { '@' });
                    // Only the text before the first '@' and the text between the first and second
                    // are used, so any later part is dropped.
                    return string.Format("{0}@{1}", p[0], p[1].ToUpper());
                }
                else
                {
                    return accName;
                }
            }
        }

        /// <summary>
        /// Runs when AccountTask reports that the account has logged on: it opens the next window
        /// for that email and closes the wizard.
        /// </summary>
        private void AddAccountWizardController_AccountLogedOnEvent(string accountEmail)
        {
            AccountTask.getInstance().openNextWindow(accountEmail, false);
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        /// <summary>
        /// Logs on an account the server already knows. A second call is ignored while the flag is
        /// set.
        /// </summary>
        private void AddExistingAccount()
        {
            if (!_blnAddingAccount)
            {
                _blnAddingAccount = true;

                // If an account with this email already exists locally, the logon form is shown
                // instead and the wizard closes, with the flag left set.
                if (AccountFactory.getByEmail(_GuiInterface.GetEmailAddress()) != null)
                {
                    GUIManager.show(new LogonFormInfo());
                    _GuiInterface.Close();
                    return;
                }

                _GuiInterface.SetMessage(GUIMessageCode.AddExistingAccountAddingAccount, GUIKnightRiderType.Off);

                IApiTask<LogonApiResponse> LogonApiTask;
                // Basic logs on with email, password and the stripped UserName; IWA uses single
                // sign-on with the email.
                if (Settings.AuthenticationType == AuthenticationType.Basic)
                {

                    LogonApiTask = ApiTaskFactory.getInstance().CreateLogonEmailApiTask(_GuiInterface.GetEmailAddress(), _GuiInterface.GetPassword(), UserName);
                }
                else
                {
                    LogonApiTask = ApiTaskFactory.getInstance().CreateSSOLogonApiTask(_GuiInterface.GetEmailAddress());
                }

                // Handles the logon answer inline. On failure the flag is cleared so the user can
                // try again.
                LogonApiTask.OnApiMsgHandled += delegate(object s, ApiMsgHandledEventArgs<LogonApiResponse> e)
                {
                    if (e.Response.Success == false)
                    {
                        _blnAddingAccount = false;
                        switch (e.Response.Status)
                        {
                            case 3801:
                                _GuiInterface.SetMessage(LogCode.LogonInvalidEmail, GUIKnightRiderType.On);
                                break;
                            case 3806:
                                _GuiInterface.SetMessage(LogCode.LogonEmailNotConfirmed, GUIKnightRiderType.On);
                                break;
                            case 4002:
                                _GuiInterface.SetMessage(LogCode.LogonWorkspaceInviteSent, GUIKnightRiderType.On);
                                // Status 4002 also clears the password field.
                                _GuiInterface.SetPassword(String.Empty);
                                break;
                            default:
                                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.On, e.Response.Message);
                                ErrorReporter.report(LogCode.AddExistingAccountResponded, string.Format("Error while Adding Existing account.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message));
                                break;
                        }
                        return;
                    }

                    // The token is stored in the form info because ApiResponse_GetAccountInfo
                    // copies it from there onto the local Account.
                    MyFormInfo.Token = e.Response.Token;
                    IApiTask<GetAccountInfoApiResponse> objApiTask = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(e.Response.Token, true, UserName,_GuiInterface.GetPassword());
                    objApiTask.OnApiMsgHandled += new BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler(ApiResponse_GetAccountInfo);
                    objApiTask.sendAsync();
                };
                LogonApiTask.sendAsync();
            }
        }

        /// <summary>
        /// Last step of both paths: turns the fileserver list into local workspaces, ACLs and
        /// replicas, logs the account on and picks the next window.
        /// </summary>
        private void objGetFileServersApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserversApiResponse> e)
        {
            (sender as IApiTask<GetFileserversApiResponse>).OnApiMsgHandled -= new BaseApiTask<GetFileserversApiResponse>.ApiMsgHandledEventHandler(objGetFileServersApiTask_OnApiMsgHandled);

            if (e.Response.Success == true)
            {
                try
                {
                    Account objAccount = AccountFactory.getByEmail(_GuiInterface.GetEmailAddress());

                    XmlNodeList objXmlNodeList = e.Response.FileserversXmlNodes;
                    List<Workspace> objWorkspaceList = new List<Workspace>();
                    List<Acl> objAclList = new List<Acl>();
                    foreach (XmlNode objNode in objXmlNodeList)
                    {
                        // Workspaces are matched by the text of each node's Name element. Only
                        // those not known yet are created from the XML and collected for saving.
                        Workspace objWorkspace = WorkspaceFactory.getByName(objNode.SelectSingleNode("Name").InnerText);
                        if (objWorkspace == null)
                        {
                            objWorkspace = WorkspaceFactory.createFromApiXml(objNode);
                            objWorkspaceList.Add(objWorkspace);
                        }

                        // Each fileserver gets an ACL for this account that starts as Pending.
                        Acl objAcl = AclFactory.Create();
                        objAcl.AccountID = objAccount.ID;
                        objAcl.WorkspaceID = objWorkspace.ID;
                        objAcl.Status = AclState.Pending;
                        // For an active workspace, the key is copied from the ACL of the logged-on
                        // account with the highest permissions and the new ACL becomes Active.
                        // Without such an account the ACL stays Pending and an error is reported.
                        if (objWorkspace.Status == WorkspaceState.Active)
                        {
                            Account objLoggedOnEnabledWorkspaceContainingAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace);
                            if (objLoggedOnEnabledWorkspaceContainingAccount != null)
                            {
                                Acl objLoggedOnEnabledWorkspaceContainingAcl = AclFactory.getByAccountAndWorkspace(objLoggedOnEnabledWorkspaceContainingAccount, objWorkspace);
                                objAcl.WorkspaceKey = objLoggedOnEnabledWorkspaceContainingAcl.WorkspaceKey;
                                objAcl.Status = AclState.Active;
                            }
                            else
                            {
                                ErrorReporter.report(LogCode.NoAccountLoggedOnWithPermissionsForWorkspace, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + objWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!");
                            }
                        }
                        objAclList.Add(objAcl);

                        try
                        {
                            // A permissions fetch is sent for each workspace without waiting for
                            // its answer, and any exception from creating or sending it is
                            // swallowed.
                            ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(objAccount, objWorkspace, null).sendAsync();
                        }
                        catch
                        {
                        }
                    }

                    // Replicas are looked up only for the newly created workspaces; replicas, then
                    // workspaces, then ACLs are saved in that order.
                    List<LocalReplica> objLocalReplicas = new List<LocalReplica>();
                    for (int i = 0; i < objWorkspaceList.Count; i++)
                    {
                        objLocalReplicas.Add(LocalReplicaFactory.getByWorkspace(objWorkspaceList[i]));
                    }

                    LocalReplicaFactory.Update(objLocalReplicas);

                    WorkspaceFactory.Update(objWorkspaceList);
                    AclFactory.Update(objAclList);

                    // The logged-on handler is attached before logonAccount is called, so it is in
                    // place when that logon reports.
                    AccountTask.getInstance().AccountLoggedOnEvent += new AccountLogedOn(AddAccountWizardController_AccountLogedOnEvent);
                    AccountTask.getInstance().logonAccount(objAccount);
                    // The mapping handler starts from the current paths of all active workspaces,
                    // the configured drive mappings and the unused drive letters.
                    DriveMappingHandler objADriveMappingHandler = new DriveMappingHandler(WorkspaceFactory.getActive().Select((Workspace ws) => { return LocalReplicaFactory.getByWorkspace(ws).CurrentPath; }).ToList(), Settings.DriveMappings, Drive.getUnusedDrives());
                    Dictionary<string, Workspace> objAddedWorkspaces = new Dictionary<string, Workspace>();
                    // Every workspace the account has an ACL for is added and keyed by label. A
                    // duplicate label makes Dictionary.Add throw, which lands in the catch below.
                    foreach (Acl objTempAcl in AclFactory.getByAccount(objAccount))
                    {
                        Workspace objWorkspace = WorkspaceFactory.getByAcl(objTempAcl);

                        objAddedWorkspaces.Add(objWorkspace.Label, objWorkspace);

                        objADriveMappingHandler.addWorkspace(objWorkspace);
                    }

                    Dictionary<string, DriveMappingProposal> objProposals = objADriveMappingHandler.getProposalForAddedWorkspaces();
                    // With mappings configured, the dashboard opens when every proposal is fixed
                    // or importing is off, and each fixed proposal's workspace is activated on its
                    // drive. For example, two fixed and one open proposal with importing allowed
                    // go to openNextWindow; with importing off, the two fixed ones are activated
                    // and the dashboard shown.
                    if (Settings.DriveMappings.Count > 0)
                    {
                        if (!objProposals.Values.Any(proposal => !proposal.IsFixed) || !Settings.AllowImporting)
                        {
                            foreach (KeyValuePair<string, DriveMappingProposal> objPair in objProposals)
                            {
                                if (objPair.Value.IsFixed)
                                {
                                    WorkspaceTask.getInstance().activate(objAddedWorkspaces[objPair.Key], objPair.Value.Drive);
                                }
                            }

                            GUIManager.show(new DashboardFormInfo());
                        }
                        else
                        {
                            AccountTask.getInstance().openNextWindow(objAccount);
                        }
                    }
                    else
                    {
                        // With no mappings configured, the next window is always left to
                        // AccountTask.
                        AccountTask.getInstance().openNextWindow(objAccount);
                    }

                    _GuiInterface.ClearMessage();
                    _GuiInterface.Close();
                }
                catch (Exception ex)
                {
                    _GuiInterface.SetMessage(LogCode.AddExistingAccountResponded, GUIKnightRiderType.On);
                    ErrorReporter.report(LogCode.AddExistingAccountResponded, "Failed to add existing account.", ex);
                }
            }
            else
            {
                // Same messages as the other failure handlers, but the default case is not
                // reported.
                switch (e.Response.Status)
                {
                    case 3801:
                        _GuiInterface.SetMessage(LogCode.LogonInvalidEmail, GUIKnightRiderType.On);
                        break;
                    case 3806:
                        _GuiInterface.SetMessage(LogCode.LogonEmailNotConfirmed, GUIKnightRiderType.On);
                        break;
                    case 4002:
                        _GuiInterface.SetMessage(LogCode.LogonWorkspaceInviteSent, GUIKnightRiderType.On);
                        _GuiInterface.SetPassword(String.Empty);
                        break;
                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.On, e.Response.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Shared by the new and existing paths: stores the token on the local account and requests
        /// its fileserver list.
        /// </summary>
        private void ApiResponse_GetAccountInfo(object sender, ApiMsgHandledEventArgs<GetAccountInfoApiResponse> e)
        {
            (sender as IApiTask<GetAccountInfoApiResponse>).OnApiMsgHandled -= new BaseApiTask<GetAccountInfoApiResponse>.ApiMsgHandledEventHandler(ApiResponse_GetAccountInfo);

            // Returns before the flag is cleared when no form is attached.
            if (_GuiInterface == null)
                return;

            if (e.Response.Success == true)
            {
                _GuiInterface.SetMessage(GUIMessageCode.AddExistingAccountGettingFileServersList, GUIKnightRiderType.Off);
                // The local account is found by the email in the response, and its token is taken
                // from the form info.
                Account objAccount = AccountFactory.getByEmail(e.Response.Email);
                objAccount.Token = MyFormInfo.Token;
                AccountFactory.Update(objAccount);

                IApiTask<GetFileserversApiResponse> objGetFileServersApiTask = ApiTaskFactory.getInstance().CreateGetFileserversApiTask(objAccount);
                objGetFileServersApiTask.OnApiMsgHandled += new BaseApiTask<GetFileserversApiResponse>.ApiMsgHandledEventHandler(objGetFileServersApiTask_OnApiMsgHandled);
                objGetFileServersApiTask.sendAsync();
            }
            else
            {
                switch (e.Response.Status)
                {
                    case 3801:
                        _GuiInterface.SetMessage(LogCode.LogonInvalidEmail, GUIKnightRiderType.On);
                        break;
                    case 3806:
                        _GuiInterface.SetMessage(LogCode.LogonEmailNotConfirmed, GUIKnightRiderType.On);
                        break;
                    case 4002:
                        _GuiInterface.SetMessage(LogCode.LogonWorkspaceInviteSent, GUIKnightRiderType.On);
                        _GuiInterface.SetPassword(String.Empty);
                        break;
                    default:
                        _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.On, e.Response.Message);
                        ErrorReporter.report(LogCode.AddExistingAccountResponded, string.Format("Error while Adding Existing account.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Status, e.Response.Message));
                        break;
                }
            }

            // The flag is cleared on both outcomes, while the fileserver request may still be
            // pending.
            _blnAddingAccount = false;
        }

        /// <summary>
        /// Write-only setter that changes the status continue acts on without updating the form.
        /// </summary>
        protected virtual GUIAccountStatus AccountStatus
        {
            set
            {
                _objAccountStatus = value;
            }
        }

    }
}
