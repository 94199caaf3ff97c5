using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using log4net;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.Pipe;
using BelnoZo.Business.Pipe.PipeTasks;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Xml;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Controller for the automatic sign-on screen. It either logs on the first account already
    /// held in memory or adds the current Windows user's existing account together with its
    /// workspaces.
    /// </summary>
    public class KerberosLogonController : BaseController<IKerberosLogon, KerberosLogonFormInfo>
    {
        #region Class Fields...
        #region private...
        // Keep track of if we should dispose GUIManager after showing error or close this window.
        private bool _blnContinue = false;

        // Set once a fresh certificate has been fetched, so the logon is retried only one time.
        private bool _blnCertificateFetched = false;

        private ILog log = LogManager.GetLogger("KerberosLogonController");
        #endregion
        #endregion

        #region Constructor...
        public KerberosLogonController(IKerberosLogon pGuiInterface)
            : base(pGuiInterface)
        {
        }

        public KerberosLogonController(IKerberosLogon pGuiInterface, KerberosLogonFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }
        #endregion

        #region Class Methods...
        #region Protected...
        /// <summary>
        /// Subscribes to the form's load and close events. It resets the continue flag so that a
        /// fresh form starts in the "user did not continue" state.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.closed += new ClosedEventHandler(Form_Closed);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _blnContinue = false;
            _blnCertificateFetched = false;
        }
        #endregion
        #region Private...
        private void Form_Closed(IForm sender)
        {
            // Only a path that reached the next screen sets _blnContinue to true. Closing at any
            // other time, including after an error message, exits the application.
            if (_blnContinue == false)
                // In this case GUIManager should dispose, because user did not continue.
                GUIManager.exit(false);

            // Unsubscribing here means a later initialise on the same interface does not attach
            // the handlers a second time.
            _GuiInterface.closed -= new ClosedEventHandler(Form_Closed);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
        }
        private void _GuiInterface_load()
        {
            _GuiInterface.activate();
            _GuiInterface.SetUsername(Environment.UserName);

            //If Account is already logged on (in-memory) ==> Ignore kerberos logon, since we already have a valid certificate!
            var alreadyLoggedOnAccounts = AccountFactory.GetAll();
            // Only the first account in the list is used. Any other logged-on accounts are ignored
            // by this screen.
            if (alreadyLoggedOnAccounts.Count > 0)
            {
                attemptLogon(alreadyLoggedOnAccounts[0]);
                return;
            }

            //Account is not logged on ==> Kerberos-logon needed to do a correct "Add Existing Account...." call. (to know in which workspaces we have participation....)
            AddExistingAccount();
        }

        /// <summary>
        /// Opens the stored certificate and logs on with it. If that fails, a fresh certificate is
        /// requested and this method runs again from the response handler. This happens only once;
        /// if the certificate still cannot be used after that, an error is shown.
        /// </summary>
        private void attemptLogon(Account objAcc)
        {
            _GuiInterface.SetMessage(GUIMessageCode.EM_LOGGING_ON, GUIKnightRiderType.NORMAL);

            var hashingpassword = "<certificate-password>";

            //Only password based logon + certificate still not generated?
            //==> Upgrade this account to certificate!
            if (!string.IsNullOrEmpty(objAcc.Hash) && !string.IsNullOrEmpty(objAcc.SSLTunnelCert))
            {
                log.Info("Account still has a Password Hash in the Database ==> upgrade to certificates. (v4.1.2 upgrade)");
                // This must run before the certificate is opened below, so that the opening step
                // sees the certificate produced by the upgrade.
                UpdateTask.updateAccountToCertificates(objAcc, Settings.KerberosKey.ToString(), hashingpassword);
            }

            X509Certificate2 objLoginCert = null;
            try
            {
                //We try to "decrypt" the certificate with the hashed password. If we can't ==> Wrong password provided!
                objLoginCert = new X509Certificate2(Convert.FromBase64String(objAcc.SSLTunnelCert), hashingpassword);
            }
            catch (System.Security.Cryptography.CryptographicException pobjEx)
            {
                // Error occurred while trying to decrypt the certificate ==> Wrong password provided!
                log.Error("CryptographicException occurred while logging on ==> Wrong password provided?");
                // Only the message is logged. On this path objLoginCert stays null, and control
                // falls through to fetching a new certificate.
                log.Debug(pobjEx.Message);
            }
            catch (Exception pobjEx)
            {
                // Unexpected error...
                ErrorReporter.report(LogCode.EXCEPTION_WHILE_OPENING_EMAIL_CERTIFICATE, "Exception occurred while trying to open the Client certificate at logon!", pobjEx);
            }

            // Both conditions are required. A loaded certificate is not enough while a password
            // hash is still stored, so an account that is not yet upgraded always takes the fetch
            // path.
            if (objLoginCert != null && string.IsNullOrEmpty(objAcc.Hash))
            {
                //Correct password and certificate loaded ==> Login ok! (no need anymore to get it from the server...)
                log.Info("Correct password was provided: continue logon.");

                //So login with this account!
                objAcc.LogonStatus = LogonStatus.LOGGED_ON;
                // The password and certificate are placed on the account before logonAccount,
                // which receives the account as it stands here.
                objAcc.Password = hashingpassword;
                objAcc.Certificate = objLoginCert;
                AccountTask.getInstance().logonAccount(objAcc);

                // Show dashboard if the tray icon is set to manual mode.
                _GuiInterface.ClearMessage();
                if (Settings.AutoHide == false)
                    GUIManager.show(new DashboardFormInfo());

                // This flag must be set before Close. Form_Closed runs during Close, and it exits
                // the application unless the flag is true.
                _blnContinue = true;
                _GuiInterface.Close();
            }
            else
            {
                //Wrong password provided ==> Get new certificate...
                //Create client certificate and store it in the database:
                GetAccountInfoApiTask objGetCertificateTask = new GetAccountInfoApiTask(objAcc.Token, hashingpassword, objAcc.AuthMethod, true);
                // The handler unsubscribes itself when it fires, so each task notifies this
                // controller exactly once.
                objGetCertificateTask.OnApiMsgHandled += objGetCertificateTask_OnApiMsgHandled;
                objGetCertificateTask.sendAsync();
            }
        }

        private void objGetCertificateTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetAccountInfoApiResponse> e)
        {
            GetAccountInfoApiTask objGetCertificateTask = (GetAccountInfoApiTask)sender;
            objGetCertificateTask.OnApiMsgHandled -= objGetCertificateTask_OnApiMsgHandled;
            Account objAcc = objGetCertificateTask.Account;

            // On success the fetched certificate is expected in the account record, so the logon
            // is tried again with the same Account object. A failure leaves the form open with an
            // error message.
            if (e.Response.Success && !_blnCertificateFetched)
            {
                //==> Certificate exists on server.. Certificate is stored in the Factory, log on again ;-)
                _blnCertificateFetched = true;
                attemptLogon(objAcc);
                return;
            }

            //Show fail message and retry (or abort) ;-)
            _GuiInterface.SetMessage(LogCode.EXCEPTION_OCCURED_WHILE_ADDING_ACCOUNT, GUIKnightRiderType.ERROR);
            ErrorReporter.report(LogCode.EXCEPTION_OCCURED_WHILE_ADDING_ACCOUNT, "Upgrade failed! Failed to fetch certificate via GetAccountInfo Api Call?? Response statuscode: " + e.Response.Status, true);
        }

        /// <summary>
        /// Asks over the pipe to add the current user's existing account. The empty second argument
        /// is the password, because this logon relies on the Windows identity.
        /// </summary>
        private void AddExistingAccount()
        {
            _GuiInterface.SetMessage(GUIMessageCode.EM_ADDING_ACCOUNT, GUIKnightRiderType.NORMAL);

            AddExistingAccountPipeTask objAddExistingAccountPipeTask = new AddExistingAccountPipeTask(_GuiInterface.GetUsername(), string.Empty);
            objAddExistingAccountPipeTask.OnPipeMsgHandled += _objAddExistingAccountPipeTask_OnPipeMsgHandled;
            objAddExistingAccountPipeTask.SendAsync();
        }

        private void _objAddExistingAccountPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<Business.Pipe.PipeMsgs.Response.AddExistingAccountPipeMsgResponse> e)
        {
            ((AddExistingAccountPipeTask)sender).OnPipeMsgHandled -= _objAddExistingAccountPipeTask_OnPipeMsgHandled;

            if (e.Response.Success)
            {
                _GuiInterface.SetMessage(GUIMessageCode.ACCOUNT_ADDED, GUIKnightRiderType.NORMAL);

                try
                {
                    // Create account and workspaces...
                    Account objAccount = AccountFactory.createFromXml(e.Response.Body, null);
                    XmlNodeList objWorkspaceNodes = e.Response.Body.SelectNodes("Workspaces/Workspace");
                    List<Workspace> arrNewWorkspaces = new List<Workspace>();
                    List<User> arrUsers = new List<User>();
                    List<LocalReplica> arrLocalReplicas = new List<LocalReplica>();
                    List<Acl> arrAcls = new List<Acl>();
                    foreach (XmlNode objWorkspaceNode in objWorkspaceNodes)
                    {
                        // Workspaces are matched by name. A workspace that is already known
                        // locally is reused, and only unknown ones are created and later saved as
                        // new.
                        Workspace objWorkspace = WorkspaceFactory.getByName(objWorkspaceNode.SelectSingleNode("WorkspaceName").InnerText);
                        if (objWorkspace == null)
                        {
                            objWorkspace = WorkspaceFactory.createFromXml(objWorkspaceNode);

                            arrNewWorkspaces.Add(objWorkspace);
                        }

                        Acl objNewAcl = AclFactory.Create();
                        objNewAcl.AccountID = objAccount.ID;
                        objNewAcl.WorkspaceID = objWorkspace.ID;
                        objNewAcl.Status = AclState.LOCAL;
                        // An initialized workspace needs the workspace key from an account that is
                        // logged on with the highest permissions. Without such an account, the ACL
                        // stays LOCAL and has no key.
                        if (objWorkspace.Initialized)
                        {
                            Account objLoggedOnAdmin = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace);
                            if (objLoggedOnAdmin != null)
                            {
                                Acl objAcl = AclFactory.getByAccountAndWorkspace(objLoggedOnAdmin, objWorkspace);
                                // If getByAccountAndWorkspace returns null, this line throws. The
                                // catch below then reports that adding the account failed, and
                                // nothing after this point has been saved yet.
                                objNewAcl.WorkspaceKey = objAcl.WorkspaceKey;
                                objNewAcl.Status = AclState.CREATE_FOR_API_CALL;
                            }
                            else
                            {
                                ErrorReporter.report(LogCode.LOCAL_DATABASE_INCORRECT, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + objWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!", true);
                            }
                        }

                        arrAcls.Add(objNewAcl);
                    }

                    // Users and local replicas are collected only for workspaces created during
                    // this call. Workspaces that already existed keep their stored users and
                    // replicas.
                    for (int i = 0; i < arrNewWorkspaces.Count; i++)
                    {
                        arrUsers.AddRange(UserFactory.getByWorkspace(arrNewWorkspaces[i]));
                        arrLocalReplicas.Add(LocalReplicaFactory.getByWorkspace(arrNewWorkspaces[i]));
                    }

                    // Everything is saved only after every workspace node has been processed. An
                    // exception in the loop therefore leaves the database untouched.
                    UserFactory.Update(arrUsers);
                    LocalReplicaFactory.Update(arrLocalReplicas);
                    WorkspaceFactory.Update(arrNewWorkspaces);
                    AccountFactory.Update(objAccount);
                    // ACLs are saved last, after the account and workspaces whose IDs they refer
                    // to.
                    AclFactory.Update(arrAcls);

                    //Account is added: logon account immediately! (list will show this account as already logged on ;-))
                    AccountTask.getInstance().logonAccount(objAccount);

                    //If everything was added successfully, show the workspace-import controller!
                    _blnContinue = true;
                    // _blnContinue is already true at this point, so the Close that follows only
                    // hides this form and does not exit the application.
                    GUIManager.show(new AddExistingAccountWizardImportWorkspacesFormInfo(objAccount, GUIAccountStatus.AVAILABLE));
                    _GuiInterface.ClearMessage();
                    _GuiInterface.Close();
                }
                catch (Exception pobjEx)
                {
                    _GuiInterface.SetMessage(LogCode.GUI_ADDING_ACCOUNT_FAILED, GUIKnightRiderType.ERROR);
                    ErrorReporter.report(LogCode.GUI_ADDING_ACCOUNT_FAILED, "Failed to add existing account.", pobjEx);
                }
            }
            else
            {
                // Known credential failures show a message and keep the form open without sending
                // an error report. Any other code is both reported and shown.
                if (e.Response.Code == 704)
                {
                    // Invalid account credential
                    _GuiInterface.SetMessage(LogCode.GUI_ADD_ACCOUNT_INVALID_CREDENTIALS, GUIKnightRiderType.ERROR);
                    return;
                }

                if (e.Response.Code == 1316)
                {
                    // Invalid email or password.
                    _GuiInterface.SetMessage(LogCode.GUI_PASSWORD_NOT_VALID, GUIKnightRiderType.ERROR);
                    return;
                }

                if (e.Response.Code == 1317)
                {
                    // Password does not match expected pattern.
                    _GuiInterface.SetMessage(LogCode.GUI_PASSWORD_NOT_VALID, GUIKnightRiderType.ERROR);
                    return;
                }

                // The final argument is false here, while the reports elsewhere in this class pass
                // true.
                ErrorReporter.report(LogCode.GUI_ADD_EXISTING_ACCOUNT_FAILED, string.Format("Error while Adding Existing account.{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Code, e.Response.Description), false);
                _GuiInterface.SetMessage(LogCode.GUI_ADD_EXISTING_ACCOUNT_FAILED, GUIKnightRiderType.ERROR);
            }
        }
        #endregion
        #endregion
    }
}
