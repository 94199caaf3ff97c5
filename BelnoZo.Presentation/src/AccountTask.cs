/*
 * Drives an account's logon and logoff and answers per-workspace permission questions for the
 * presentation layer. A logon without a token authenticates against the API, by direct request or
 * by a SAML flow, and each success path ends in continueLogonAccount. That method upgrades and
 * stores the account, activates and opens its workspaces, starts background requests for
 * fileservers, account info and theme, and then raises AccountLoggedOnEvent. Failed logons raise
 * AccountInValidLogOnEvent, and some failure paths go through handleInvalidCredentials, which ends
 * in logoffAccount. Most API work is asynchronous: handlers attached to each task unsubscribe
 * themselves when the response is handled, so later steps run on those callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Utilities;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using DaldeNor;
using Sync;
using Sync.Messaging.Messages.Request;
using Messaging.Client;
using Messaging.Response;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Business.Saml;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Notifications;
using ErrorHandling;
using Logging;

namespace BelnoZo.Presentation
{
    public class AccountTask : IAccountTask
    {
        /// <summary>
        /// Shared by all instances; used for errors, debug traces and the fileserver popup message.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(AccountTask));

        /// <summary>
        /// Lazily created by getInstance on the first call; later calls return the same instance.
        /// </summary>
        private static IAccountTask _objTask = null;

        /// <summary>
        /// Holds the most recent logout request so its handler can unsubscribe through this field.
        /// </summary>
        private IApiTask<BaseApiResponse> _logoutApiTask;

        /// <summary>
        /// Raised with the account email once continueLogonAccount has opened the account's
        /// workspaces.
        /// </summary>
        public event AccountLogedOn AccountLoggedOnEvent;

        /// <summary>
        /// Raised with the account email whenever a logon attempt fails or needs credentials from
        /// the user.
        /// </summary>
        public event AccountLogedOn AccountInValidLogOnEvent;

        public static IAccountTask getInstance()
        {
            if (_objTask == null)
            {
                _objTask = new AccountTask();
            }
            return _objTask;
        }

        /// <summary>
        /// Each factory property calls the business factory's getInstance on every access instead
        /// of caching the result.
        /// </summary>
        private IAccountFactory AccountFactory
        {
            get { return BelnoZo.Business.AccountFactory.getInstance(); }
        }

        private IAclFactory AclFactory { 
            get { return BelnoZo.Business.AclFactory.getInstance(); }
        }

        private IWorkspaceFactory WorkspaceFactory
        {
            get { return BelnoZo.Business.WorkspaceFactory.getInstance(); }
        }

        private IPermissionFactory PermissionFactory
        {
            get { return BelnoZo.Business.PermissionFactory.getInstance(); }
        }

        /// <summary>
        /// Resolves the account by email and applies the same window choice as the Account
        /// overload.
        /// </summary>
        public void openNextWindow(string email, bool openDashboard = false)
        {
            openNextWindow(AccountFactory.getByEmail(email), openDashboard);
        }

        /// <summary>
        /// Picks at most one window. With workspace creation enabled and no ACLs at all, the
        /// create-workspace form wins. If no ACL is Active and importing is allowed, the dashboard
        /// opens with unimported vaults shown. Otherwise the dashboard opens only when auto-hide is
        /// off or the caller asks for it, so an auto-hiding client with active ACLs shows nothing.
        /// </summary>
        public void openNextWindow(Account pAccount, bool openDashboard = false)
        {
            IEnumerable<Acl> aclsForAccount = AclFactory.getByAccount(pAccount);

            if (Settings.EnableWorkspaceCreation && !aclsForAccount.Any()) {
                GUIManager.show(new CreateWorkspaceFormInfo());
            }
            else if (!aclsForAccount.Any(acl => acl.Status == AclState.Active) && Settings.AllowImporting)
            {
                Settings.ShowUnimportedVaults = true;
                GUIManager.show(new DashboardFormInfo());
            }
            else if (!Settings.AutoHide || openDashboard) {
                GUIManager.show(new DashboardFormInfo());
            }
        }

        /// <summary>
        /// A blank or whitespace token means the account must authenticate first. A stored token
        /// skips straight to continueLogonAccount.
        /// </summary>
        public void logonAccount(Account objAcc)
        {
            if (string.IsNullOrWhiteSpace(objAcc.Token))
            {
                // Declared before assignment so the completion handler below can detach it by
                // reference.
                AuthenticationRequested _objOnAuthenticationRequested = null;
                _objOnAuthenticationRequested = (sender, host, authMethods) =>
                {
                    if (AccountInValidLogOnEvent != null)
                    {
                        AccountInValidLogOnEvent(objAcc.Email);
                    }
                };

                BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler _objOnApiMsgHandled = null;
                // Runs once per logon request. It detaches itself, and for SAML also the
                // authentication handler, so a reused task does not call back into this logon.
                _objOnApiMsgHandled = (sender, e) =>
                {
                    LogonApiTask objTask = (sender as LogonApiTask);
                    objTask.OnApiMsgHandled -= _objOnApiMsgHandled;
                    if (objAcc.AuthMethod == Accounts.AuthMethod.saml)
                    {
                        objTask.AuthenticationIsRequested -= _objOnAuthenticationRequested;
                    }

                    // Besides a successful response, statuses 3801 and 3802 also let the logon
                    // continue. Any exception there is logged and reported as an invalid logon
                    // instead of escaping the callback.
                    if (e.Response.Success || e.Response.Status == 3801 || e.Response.Status == 3802)
                    {
	                    try
	                    {
		                    continueLogonAccount(objAcc);
	                    }
	                    catch (Exception exp)
	                    {
		                    log.Error("Error happened when trying to continue logon.", exp);
                            if (AccountInValidLogOnEvent != null)
                            {
	                            AccountInValidLogOnEvent(objAcc.Email);
                            }
	                    }
                    }
                    else
                    {
                        // These flags are recomputed on each failed response, so only the flag
                        // that matches this status is set and the others are cleared. Status 4302
                        // marks the password as expired.
                        objAcc.PasswordExpired = e.Response.Status == 4302;
                        objAcc.InvalidTwoFactorCode = e.Response.Status == (int)ApiStatusCode.ApiError_InvalidTwoFactorCode;
                        objAcc.MissingTwoFactorSecret = e.Response.Status == (int)ApiStatusCode.ApiError_TwoFactorSecret;

                        if (AccountInValidLogOnEvent != null)
                        {
                            AccountInValidLogOnEvent(objAcc.Email);
                        }
                    }
                };

                switch (objAcc.AuthMethod)
                {
                    // Accounts with no auth method, with auto or with two-factor all use the plain
                    // logon request. AuthenticationIsRequested is not hooked up for them.
                    case Accounts.AuthMethod.none:
                    case Accounts.AuthMethod.auto:
                    case Accounts.AuthMethod.twoFactor:
                        LogonApiTask apiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(objAcc);
                        apiTask.OnApiMsgHandled += _objOnApiMsgHandled;
                        apiTask.sendAsync();
                        break;
                    case Accounts.AuthMethod.saml:
	                    // Browser SAML shows an embedded browser, and its result arrives through
	                    // static SamlBrowserController events instead of the API task. The second
	                    // URL argument tells samlAuhtUrl whether a password is already known.
	                    if (objAcc.SamlType == Accounts.SamlType.browser)
	                    {
		                    GUIManager.show(
			                    new SamlBrowserFormInfo(
				                    new Uri(LogonApiTask.samlAuhtUrl(objAcc.Email, !string.IsNullOrEmpty(objAcc.Password)))));
                            
		                    // Captured by the handlers below, so browserClosed can tell whether a
		                    // SAML response ever succeeded.
		                    bool succes = false;
		                    // Kept so the handlers can be removed once this logon's browser closes.
		                    genericEventHandler<string> onSamlResponse = null, onPassword = null;
		                    ClosingEventHandler onBrowserClosed = null;

		                    // A successful SAML response provides the token, then continues the
		                    // logon. On failure, an invalid auth method also raises the
		                    // invalid-logon event and queries the account status, which may store
		                    // a different AuthMethod. Every failure ends in
		                    // handleInvalidCredentials, which logs the account off.
		                    SamlBrowserController.samlResponseReceived += onSamlResponse = (samlResponse) =>
		                    {
			                    var response = new LogonApiResponse(samlResponse);
			                    if (response.Success)
			                    {
				                    succes = true;
				                    objAcc.Token = response.Token;
				                    continueLogonAccount(objAcc);   
			                    }
			                    else
			                    {
				                    if (response.Status == (int)ApiStatusCode.ApiError_InvalidAuthMethod)
				                    {
					                    if (AccountInValidLogOnEvent != null)
					                    {
						                    AccountInValidLogOnEvent(objAcc.Email);
					                    }
					                    
                                        var getAccountStatusApiTask = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(objAcc.Email);
					                    getAccountStatusApiTask.OnApiMsgHandled += GetAccountStatusApiTask_OnApiMsgHandled;
					                    getAccountStatusApiTask.sendAsync();
				                    }

				                    this.handleInvalidCredentials(objAcc);
			                    }
		                    };
		                    // Keeps the password typed in the browser both in plain form and as
		                    // the stored value.
		                    SamlBrowserController.passwordReceived += onPassword = password =>
		                    {
			                    objAcc.StoredPwdEnc = objAcc.Password = password;
		                    };
		                    // Closing the browser without a successful response counts as invalid
		                    // credentials.
		                    SamlBrowserController.browserClosed += onBrowserClosed = () =>
		                    {
		                        // The static events outlive this logon, so a later logon's browser must not reach these handlers.
		                        SamlBrowserController.samlResponseReceived -= onSamlResponse;
		                        SamlBrowserController.passwordReceived -= onPassword;
		                        SamlBrowserController.browserClosed -= onBrowserClosed;
               
			                    if (!succes)
			                    {
				                    this.handleInvalidCredentials(objAcc);
			                    }
		                    };
                        }
                        else {
                            // Non-browser SAML logs on by email. On an Active Directory domain the
                            // request carries no credentials; off the domain it sends the SAML
                            // username and password. A request for credentials raises the
                            // invalid-logon event.
                            LogonApiTask apiTaskAW = ApiTaskFactory.getInstance().CreateLogonApiTask(objAcc.Email);
                            apiTaskAW.AuthenticationIsRequested += _objOnAuthenticationRequested;
                            apiTaskAW.OnApiMsgHandled += _objOnApiMsgHandled;
                            if (CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                            {
                                apiTaskAW.sendAsync();
                            }
                            else {
                                apiTaskAW.sendAsync(objAcc.SamlUsername, objAcc.Password);
                            }
                        }
                       
	                    break;
                }
            }
            else
            {
                continueLogonAccount(objAcc);
            }
        }

        /// <summary>
        /// Order matters here: the version upgrade and LogonStatus are set before the account is
        /// stored, and workspaces are opened before AccountLoggedOnEvent, the permission filters
        /// and the persistent connection. The two-factor status check is only started here and
        /// finishes in its own handler.
        /// </summary>
        private void continueLogonAccount(Account objAcc)
		{
            try
            {
                // A failure to start the status check is only logged, so it never blocks the rest
                // of the logon.
                if (objAcc.AuthMethod == Accounts.AuthMethod.twoFactor)
                {
                    var getAccountStatusApiTask = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(objAcc.Email);
                    getAccountStatusApiTask.OnApiMsgHandled += GetAccountStatusApiTask_OnApiMsgHandled;
                    getAccountStatusApiTask.sendAsync();
                }
            }
            catch (Exception exp)
            {
                log.Error("Error happened while getting authmethod: ", exp);
            }
			// updateAccount only changes Version in memory; the AccountFactory.Update below stores
			// it together with the logged-on status.
			updateAccount(objAcc);

			objAcc.LogonStatus = LogonStatus.loggedOn;

			AccountFactory.Update(objAcc);

			// Fileserver, account info and theme requests are only sent once a local database
			// exists.
			if (Settings.CreatedLocalDatabase)
			{
				updateAccountInfo(objAcc);
			}

			// Polls right away for the newly logged-on account, before its workspaces are
			// activated and opened.
			PollTask.Poll(objAcc);

			// Activate imported workspaces that have a fixed drive mapping
			foreach (Acl objAcl in AclFactory.getByStatusAndAccount(AclState.Imported, objAcc))
			{
				Workspace objWorkspace = WorkspaceFactory.GetObject(objAcl.WorkspaceID);
				if (objWorkspace != null)
				{
					// Only an imported workspace whose drive mapping proposal is fixed is
					// activated here; the others stay imported.
					DriveMappingProposal objProposal = DriveMappingHandler.getSingleProposal(objWorkspace.Name, objWorkspace.Label.ToLower());

					if (objProposal.IsFixed)
					{
						WorkspaceTask.getInstance().activate(objWorkspace, objProposal.Drive);
					}
				}
			}

			// Open all active workspaces
			List<Acl> lstActiveAcl = AclFactory.getByStatusAndAccount(AclState.Active, objAcc);

			// Workspaces are collected first so they can be sorted and opened in label order.
			List<Workspace> toOpen = new List<Workspace>();

			foreach (Acl objAcl in lstActiveAcl)
			{
				Workspace objWorkspace = WorkspaceFactory.GetObject(objAcl.WorkspaceID);
				if (objWorkspace != null)
				{
					toOpen.Add(objWorkspace);
				}
				else
				{
					// An ACL whose workspace is missing is reported and skipped; the logon still
					// continues.
					ErrorReportManager.Instance.Report(LogCode.ErrorGetWorkspace, "Found an ACL for a workspace that does not exist! Corrupt DB? More issues can be expected!", null);
				}
			}

			// string.Compare is culture-sensitive, so for example "alpha" sorts before "Beta"
			// despite the uppercase letter.
			toOpen.Sort((x, y) => string.Compare(x.Label, y.Label));

			for (int i = 0; i < toOpen.Count; i++)
			{
				// Workspaces that are already Active, or that have been denied access, are left as
				// they are.
				if (toOpen[i].Status != Client.Vault.DriveState.Active &&
				    toOpen[i].Status != Client.Vault.DriveState.AccessDenied)
				{
					WorkspaceTask.getInstance().Open(toOpen[i], false);
				}
			}

			if (AccountLoggedOnEvent != null)
			{
				AccountLoggedOnEvent(objAcc.Email);
			}

			// Reapplies access filters only for the workspaces collected above, after they have
			// been opened.
			UpdatePermissions(toOpen);

		    PersistentConnectionManager.getInstance().AuthenticateAccount(objAcc);
        }

        /// <summary>
        /// ReplicaManager.Get can return null for a workspace without a replica, and the ?. skips
        /// it.
        /// </summary>
        private void UpdatePermissions(List<Workspace> lstWorkspaces)
        {
            foreach (var item in lstWorkspaces)
            {
                ReplicaManager.Get(item.Name)?.PermissionUpdater.ApplyAccesFilters();
            }
        }

        /// <summary>
        /// Looks the account up again by the email in the response, so the stored record is
        /// updated, not the object that started the request. When the server reports two-factor and
        /// no secret is stored yet, it also requests account info. Nothing changes on failure or on
        /// an unknown email.
        /// </summary>
        private void GetAccountStatusApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CheckAccountStatusApiResponse> e)
        {
            ((IApiTask<CheckAccountStatusApiResponse>)sender).OnApiMsgHandled -= this.GetAccountStatusApiTask_OnApiMsgHandled;
            var account = AccountFactory.getByEmail(e.Response.Email);
            if (e.Response.Success && account != null)
            {
                account.AuthMethod = e.Response.AuthMethod;
                if (e.Response.AuthMethod == Accounts.AuthMethod.twoFactor &&
                    string.IsNullOrWhiteSpace(account.TwoFactorSecret))
                {
                    var task = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(account.Token, account.Password,
                        account.AuthMethod,
                        true, null, null, Accounts.SamlType.activeDirectory);
                    task.sendAsync();
                }
                this.AccountFactory.Update(account);
            }
        }

        /// <summary>
        /// Sends three independent requests without waiting. Only the fileserver response is
        /// handled here; the account info and theme requests have no handler in this class.
        /// </summary>
        public void updateAccountInfo(Account pAccount)
		{
			IApiTask<GetFileserversApiResponse> objTask = ApiTaskFactory.getInstance().CreateGetFileserversApiTask(pAccount);
			objTask.OnApiMsgHandled += task_OnGetFileserversApiMsgHandled;
			objTask.sendAsync();

			IApiTask<GetAccountInfoApiResponse> objTask2 = null;
			if (pAccount.AuthMethod == Accounts.AuthMethod.saml)
			{
				// A SAML account gets a salt the first time, so the secure hash below always has
				// one.
				if (string.IsNullOrWhiteSpace(pAccount.PwdSalt))
				{
					pAccount.PwdSalt = Utilities.Crypter.generateSalt();
				}

				if (pAccount.SamlType == Accounts.SamlType.activeDirectory && CurrentEnvironment.IsPartOfActiveDirectoryDomain)
				{
					// On a domain-joined machine with Active Directory SAML, the hash is built
					// from the salt and an empty string instead of the password.
					objTask2 = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(pAccount.Token, pAccount.Password, pAccount.AuthMethod, true, Account.createSecureHash(pAccount.PwdSalt, ""), pAccount.PwdSalt, pAccount.SamlType);
				}
				else
				{
					objTask2 = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(pAccount.Token, pAccount.Password, pAccount.AuthMethod, true, Account.createSecureHash(pAccount.PwdSalt, pAccount.Password), pAccount.PwdSalt, pAccount.SamlType);
				}
			}
			else
			{
				// Non-SAML accounts send no hash and no salt.
				objTask2 = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(pAccount.Token, pAccount.Password, pAccount.AuthMethod, true, null, null, Accounts.SamlType.activeDirectory);
			}
			objTask2.sendAsync();

			IApiTask<GetThemeApiResponse> getThemeApiTask = ApiTaskFactory.getInstance().CreateGetThemeApiTask(pAccount);
			getThemeApiTask.sendAsync();
		}

		/// <summary>
		/// Only fileservers whose Name is not yet known are created, each with a new ACL in
		/// Imported state for this account. Existing workspaces and their ACLs are left alone, so
		/// running it again adds no duplicates. Any exception is reported as a failure to add
		/// workspaces, and a failed response does nothing.
		/// </summary>
		private void task_OnGetFileserversApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserversApiResponse> e)
		{
			GetFileserversApiTask objTask = sender as GetFileserversApiTask;
			objTask.OnApiMsgHandled -= task_OnGetFileserversApiMsgHandled;

			if (e.Response.Success)
			{
				try
				{
					Account objAcc = objTask.Account;
					XmlNodeList xmlNodelist = e.Response.FileserversXmlNodes;

					List<Workspace> lstWs = new List<Workspace>();
					List<Acl> lstAcl = new List<Acl>();

					foreach (XmlNode objFileServerXmlNode in xmlNodelist)
					{
						Workspace objWs = WorkspaceFactory.getByName(objFileServerXmlNode.SelectSingleNode("Name").InnerText);
						if (objWs == null)
						{
							objWs = WorkspaceFactory.createFromApiXml(objFileServerXmlNode);

							Acl objAcl = AclFactory.Create();
							objAcl.AccountID = objAcc.ID;
							objAcl.WorkspaceID = objWs.ID;
							objAcl.Status = AclState.Imported;
							lstAcl.Add(objAcl);

							lstWs.Add(objWs);
						}
					}
					// One local replica is fetched per new workspace. Replicas, workspaces and
					// ACLs are then stored in that order before any import is attempted.
					List<LocalReplica> local = new List<LocalReplica>();
					for (int i = 0; i < lstWs.Count; ++i)
					{
						local.Add(LocalReplicaFactory.getInstance().getByWorkspace(lstWs[i]));
					}

					LocalReplicaFactory.getInstance().Update(local);
					WorkspaceFactory.Update(lstWs);
					AclFactory.Update(lstAcl);

					// Covers the new workspaces only: each one is either activated or announced.
					lstWs.ForEach(importOrNotify);
					
					// Requests permissions for every ACL of the account, including older ones. If
					// a request fails and its workspace no longer exists, the orphaned ACL is
					// deleted.
					AclFactory.getByAccount(objAcc).ForEach(acl =>
						{
							try
							{
								ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(objAcc, WorkspaceFactory.getByAcl(acl)).sendAsync();
							}
							catch
							{
								// Workspace id not existing, this only happens when fileserver has been deleted and there is another thread handling that
								if (WorkspaceFactory.getByAcl(acl) == null)
								{
									AclFactory.Delete(acl);
								}
							}
						});
				}
				catch (Exception exp)
				{
					ErrorReportManager.Instance.Report(LogCode.ErrorFailedToAddAllWorkspaces, "Failed to add fileservers.", exp);
				}
			}
		}

        /// <summary>
        /// A fixed drive mapping proposal activates the workspace at once. Without one, it shows
        /// the new-fileserver popup when that is enabled and otherwise only logs.
        /// </summary>
        private void importOrNotify(Workspace objWorkspace)
        {
	        DriveMappingProposal objProposal = DriveMappingHandler.getSingleProposal(objWorkspace.Name, objWorkspace.Label);

	        if (objProposal.IsFixed)
	        {
		        WorkspaceTask.getInstance().activate(objWorkspace, objProposal.Drive);
	        }
	        else if (Settings.EnableNewFileserverPopup)
	        {
		        GUIManager.notify<NewWorkspaceNotification>();
	        }
	        else
	        {
		        log.Info("AllowFileserverPopup is false and vault('" + objWorkspace.Name + "','" + objWorkspace.Label +
		                 "') does not match a drivemapping.");
	        }
        }
        

        /// <summary>
        /// LogonStatus is set to logged off first, before logged-on accounts are counted per
        /// workspace below. A workspace is closed only when that count is zero, so others logged on
        /// to it keep it open.
        /// </summary>
        public void logoffAccount(Account objAcc, bool forgetPassword = true)
        {
	        objAcc.LogonStatus = LogonStatus.loggedOff;

            List<Acl> aclsInTransit = AclFactory.getByStatusAndAccount(AclState.Active, objAcc);

	        foreach (var acl in aclsInTransit)
	        {
		        var workspace = WorkspaceFactory.GetObject(acl.WorkspaceID);
		        if (AccountFactory.getLoggedOnAccountsByWorkspace(workspace).Count == 0) {
			        WorkspaceTask.getInstance().CloseAsync(workspace);
		        }
	        }

	        // The workspace list is built from all of the account's ACLs before credentials are
	        // cleared, and is used for the permission filters at the end.
	        List<Acl> lstAcl = AclFactory.getByAccount(objAcc);
			List<Workspace> lstWorkspaces = new List<Workspace>();

			foreach (Acl objAcl in lstAcl)
			{
				Workspace objWorkspace = WorkspaceFactory.GetObject(objAcl.WorkspaceID);
				if (objWorkspace != null)
				{
					lstWorkspaces.Add(objWorkspace);
				}
			}

			// The API logout is only sent here; its result is checked later in
			// _logoutApiTask_OnApiMsgHandled.
			_logoutApiTask = ApiTaskFactory.getInstance().CreateLogoutApiTask(objAcc.Token);
            _logoutApiTask.OnApiMsgHandled += this._logoutApiTask_OnApiMsgHandled;
            _logoutApiTask.sendAsync();

	        // Called while Token is still set: the async method reads the token before its first
	        // await, before the token is cleared below.
	        LogoutAccountRemote(objAcc);

            objAcc.Token = null;
	        objAcc.Password = null;

            objAcc.ResetCookies();

            // The stored encrypted password is kept for browser SAML accounts, and also whenever
            // forgetPassword is false.
            if (forgetPassword && objAcc.StoredPwdEnc != null && objAcc.SamlType != Accounts.SamlType.browser)
            {
	            objAcc.StoredPwdEnc = null;
            }

            AccountFactory.Update(objAcc);
	        
	        UpdateLogOffPermissions(objAcc, lstWorkspaces);

            PersistentConnectionManager.getInstance().UnauthenticateAccount(objAcc);
        }
        private void UpdateLogOffPermissions(Account objAcc, List<Workspace> lstWorkspaces)
        {
            foreach (var item in lstWorkspaces)
            {
                ReplicaManager.Get(item.Name)?.PermissionUpdater.ApplyAccesFilters();
            }
        }

        /// <summary>
        /// Sends a Logout with the account token to each connected sync client in turn. The caller
        /// does not wait for this async void method. A failure on one client is swallowed so the
        /// others still get the request.
        /// </summary>
        private async void LogoutAccountRemote(Account account)
        {
	        var token = account.Token;
	        foreach (var item in PersistentConnectionManager.getInstance().GetConnectedClients())
	        {
		        var client = (SyncClient)(object)item;
		        try
		        {
                    await client.Request<ResponseMessage>(new Sync.Messaging.Messages.Request.Logout(token));
		        }
                catch (Exception)
		        {
			        //in some cases, the websocket will be disposed before receiving a response
		        }
	        }
        }

        /// <summary>
        /// Detaches through the field, then logs any failure except a not-logged-in status, which
        /// is taken as already logged off.
        /// </summary>
        private void _logoutApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            _logoutApiTask.OnApiMsgHandled -= _logoutApiTask_OnApiMsgHandled;

            if (!e.Response.Success && e.Response.Status != (int)ApiStatusCode.ApiError_NotLoggedIn)
            {
                log.Error("Logout returned unexpected result: " + e.Response.Message);
            }
        }

        /// <summary>
        /// Unlike the other checks, any exception here, for example from the permission lookup, is
        /// logged and gives false.
        /// </summary>
        public bool canCreateFolderLinkOnWorkspace(Account pAccount, Workspace pWorkspace, string path)
		{
			try
			{
				if (pWorkspace.Status != Client.Vault.DriveState.Active)
				{
					return false;
				}

				if (pAccount.LogonStatus != LogonStatus.loggedOn)
				{
					return false;
				}
				
				return folderLinkAllowed(pAccount, pWorkspace, path);
			}
			catch (Exception exp)
			{
				log.Error("Could not parse find permision");
				log.Error(exp);
				return false;
			}
		}

		/// <summary>
		/// A missing permission record for the account, workspace and path means not allowed.
		/// </summary>
		public bool folderLinkAllowed(Account pAccount, Workspace pWorkspace, string path)
		{
			Permission objPermission = PermissionFactory.getPermissionForAccountAndWorkspace(pAccount, pWorkspace, path);
			if (objPermission == null)
			{
				return false;
			}
			return objPermission.AllowFolderLink;
		}

		/// <summary>
		/// Needs an Active workspace and a logged-on account before the widget permission is
		/// checked; exceptions are not caught.
		/// </summary>
		public bool canCreateWidgetOnWorkspace(Account pAccount, Workspace pWorkspace, string path)
        {
            if (pWorkspace.Status != Client.Vault.DriveState.Active)
            {
                return false;
            }

            if (pAccount.LogonStatus != LogonStatus.loggedOn)
            {
                return false;
            }

            return createWidgetAllowed(pAccount, pWorkspace, path);
        }

	    public bool createWidgetAllowed(Account pAccount, Workspace pWorkspace, string path)
	    {
		    Permission objPermission = PermissionFactory.getPermissionForAccountAndWorkspace(pAccount, pWorkspace, path);
		    if (objPermission == null)
		    {
			    return false;
		    }
		    return objPermission.AllowWidget;
	    }

		/// <summary>
		/// Same gate as the other checks; path defaults to null and is passed on to the permission
		/// lookup unchanged.
		/// </summary>
		public bool canInviteOnWorkspace(Account pAccount, Workspace pWorkspace, string path = null)
		{
			if (pWorkspace.Status != Client.Vault.DriveState.Active)
			{
				return false;
			}

			if (pAccount.LogonStatus != LogonStatus.loggedOn)
			{
				return false;
			}
			
			return inviteAllowed(pAccount, pWorkspace, path);
		}

		/// <summary>
		/// Whether a user is allowed to invite on the given workspace.
		/// </summary>
		/// <param name="pAccount">User account</param>
		/// <param name="pWorkspace">Fileserver</param>
		/// <returns>True if the account is allowed to invite.</returns>
		public bool inviteAllowed(Account pAccount, Workspace pWorkspace, string path)
		{
			Permission objPermission = PermissionFactory.getPermissionForAccountAndWorkspace(pAccount, pWorkspace, path);
			if (objPermission == null)
			{
				return false;
			}
			return objPermission.AllowInvite;
		}

		/// <summary>
		/// Needs an Active workspace and a logged-on account, then checks the access type for the
		/// path.
		/// </summary>
		public bool hasWriteAccessOnWorkspace(Account pAccount, Workspace pWorkspace, string path)
		{
			if (pWorkspace.Status != Client.Vault.DriveState.Active)
			{
				return false;
			}

			if (pAccount.LogonStatus != LogonStatus.loggedOn)
			{
				return false;
			}

			return writeAllowed(pAccount, pWorkspace, path);
		}

		/// <summary>
		/// Whether a user has write access on the given workspace
		/// </summary>
		/// <param name="pAccount">User account</param>
		/// <param name="pWorkspace">Fileserver</param>
		/// <returns>True if the account has write access.</returns>
		public bool writeAllowed(Account pAccount, Workspace pWorkspace, string path)
		{
			Permission objPermission = PermissionFactory.getPermissionForAccountAndWorkspace(pAccount, pWorkspace, path);
			if (objPermission == null)
			{
				return false;
			}
			// Only RW counts as write access; every other access type gives false.
			return objPermission.AccessType == WorkspaceAccessType.RW;
		}

		/// <summary>
		/// Runs UpgradeAccount only when the client version is newer than the version stored on the
		/// account. The account version is raised only if the upgrade succeeds or no upgrade was
		/// needed, so a failed upgrade is retried on the next logon.
		/// </summary>
		public void updateAccount(Account myAccount)
		{
			log.Info("");

			bool updateVersion = true;
			try
			{
				if (Settings.ClientVersion > myAccount.Version)
				{
					updateVersion = UpgradeAccount(myAccount);
				}
			}
			catch (Exception exp)
			{
				ErrorReportManager.Instance.Report(LogCode.FailedToDetectUpdateNeed, @"Failed to detect whether we need an update or not. Will retry on next Logon.", exp);
				updateVersion = false;
			}

			if (updateVersion == true)
			{
				myAccount.Version = Settings.ClientVersion;
			}
		}

		/// <summary>
		/// Two steps, and any uncaught failure in either one returns false. The first re-decrypts
		/// workspace keys for Active and Locked ACLs using a migration code stored in a local
		/// setting. The second asks the server for fileserver info for each active or suspended
		/// workspace.
		/// </summary>
		private bool UpgradeAccount(Account myAccount)
		{
			// Migration from acl keys sent in Migrate MT to keys sent at logon
			try
			{
				// A missing setting gives the empty default, and the whole key migration is then
				// skipped.
				LocalSetting setting = LocalSettingFactory.getInstance().getByName(string.Format("Migrate-{0}", myAccount.ServerUserName), string.Empty);

				if (!string.IsNullOrWhiteSpace(setting.Value))
				{
					// The migration code is decrypted with the account certificate, and each ACL
					// key is then decrypted with that code.
					string migrationCode = Crypter.decrypt(setting.Value, myAccount.Certificate);

					List<Acl> lstAcl = new List<Acl>(AclFactory.getByStatusAndAccount(AclState.Active, myAccount));
					lstAcl.AddRange(AclFactory.getByStatusAndAccount(AclState.Locked, myAccount));

					foreach (Acl objAcl in lstAcl)
					{
						try
						{
							objAcl.WorkspaceKey = Crypter.decrypt(objAcl.WorkspaceKeyEnc, migrationCode);
							AclFactory.Update(objAcl);

							LocalSettingFactory.getInstance().Delete(setting);
						}
						catch (System.Security.Cryptography.CryptographicException)
						{
							// A cryptographic failure is logged for this ACL only, and the loop
							// moves on to the next one.
							log.Error(string.Format("Failed to upgrade Workspacekey for ACL with accountID {0} wsID {1} and status {2}", objAcl.AccountID, objAcl.WorkspaceID, objAcl.Status));
						}
						catch (Exception)
						{
							// Other exceptions go to the outer catch, which makes the upgrade
							// return false.
							throw;
						}
					}
				}
			}
			catch (Exception exp)
			{
				log.Error("Upgrade for ACL failed", exp);
				return false;
			}

			// Update new WorkspaceSize.MetadataSize field.
			try
			{
				List<Workspace> lstWorkspaces = WorkspaceFactory.getActiveOrSuspendedForAccount(myAccount);
				foreach (Workspace objWorkspace in lstWorkspaces)
				{
					// Responses come back later, so a true result only means the requests were
					// sent.
					GetFileserverInfoApiTask objGetFileserverInfoTask = new GetFileserverInfoApiTask(myAccount, objWorkspace, true);
					objGetFileserverInfoTask.OnApiMsgHandled += objGetFileserverInfoTask_OnApiMsgHandled;
					objGetFileserverInfoTask.sendAsync();
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Passes every returned fileserver node to createFromApiXml, which is how the upgrade
		/// records each workspace's newer fields. A failed response changes nothing.
		/// </summary>
		private void objGetFileserverInfoTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserverInfoApiResponse> e)
		{
			if (e.Response.Success)
			{
				foreach (XmlNode objFileServerXmlNode in e.Response.FileserversXmlNodes)
				{
					WorkspaceFactory.createFromApiXml(objFileServerXmlNode);
				}
			}
		}

		/// <summary>
		/// Disconnects an active workspace with AccessDenied only when this account is the
		/// logged-on account with the highest permissions for it, so workspaces served through
		/// other accounts stay connected. It then clears the credentials, shows the
		/// invalid-credentials notification and logs off.
		/// </summary>
		public void handleInvalidCredentials(Account pAccount)
		{
			log.Debug("Handle invalid credentials for account " + pAccount.Email + " - Disconnect all Fileservers, set them to NoAccess");
			// Set accessdenied for all active workspaces
            List<Acl> lstActiveAcl = AclFactory.getByStatusAndAccount(AclState.Active, pAccount);
            foreach (Acl objActiveAcl in lstActiveAcl)
            {
                var objWorkspace = WorkspaceFactory.GetObject(objActiveAcl.WorkspaceID);
                if (AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace) == pAccount)
                {
	                WorkspaceTask.getInstance().Disconnect(objWorkspace, Sync.SyncState.AccessDenied);
                }
            }
			pAccount.Token = null;
			pAccount.Password = null;

            if (pAccount.Password == null)
            {
                log.Debug("No valid credentials found: Show InvalidCredentials Notifier");

                GUIManager.notify<InvalidCredentialsNotification>();

                // forgetPassword is true, so the stored encrypted password is dropped unless the
                // account uses browser SAML.
                logoffAccount(pAccount, true);
			}
		}
	}
}
