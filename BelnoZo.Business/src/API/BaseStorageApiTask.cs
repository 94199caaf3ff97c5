/*
 * Storage tasks address the storage endpoint of a workspace, either passed in or looked up by
 * name, and send its Name as "FileserverName". ApiUrl reads and writes the workspace's
 * StorageApiUrl, so when base handle adopts an https URL from a successful response, the setter
 * stores it on the workspace and writes the workspace back through WorkspaceFactory. The logged-on
 * variant adds an account token and the same logon-before-send and one-time invalid-token retry as
 * the controller task. It sends SAML credentials only for ADFS accounts on machines outside an
 * Active Directory domain.
 */
using System;
using Accounts;
using Logging;

namespace BelnoZo.Business.API
{
    public abstract class BaseStorageApiTask<T> : BaseApiTask<T> where T : BaseApiResponse
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(BaseStorageApiTask<T>));

        protected Workspace _objWorkspace = null;

        protected BaseStorageApiTask(Workspace pWorkspace)
        {
            if (pWorkspace == null)
            {
                throw new ArgumentException("Workspace parameter cannot be null!");
            }
            _objWorkspace = pWorkspace;


            // The request always carries the workspace's Name.
            StringArguments["FileserverName"] = pWorkspace.Name;
                
        }

        /// <summary>
        /// FileserverName is set from the resolved workspace after the lookup check; the constructor
        /// throws when no workspace matches.
        /// </summary>
        protected BaseStorageApiTask(string pWorkspaceName)
        {
            // FileserverName takes the resolved workspace's Name, not the string passed in, so a
            // lookup that matches on some other value still sends the Name.
            _objWorkspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
            
            if(_objWorkspace == null)
            {
                throw new ArgumentException("No workspace found with Name or Label " + pWorkspaceName);
            }
            StringArguments["FileserverName"] = _objWorkspace.Name;
        }


        protected override string ApiUrl
        {
            get
            {
                return _objWorkspace.StorageApiUrl;
            }
            set
            {
                // A null or empty value is ignored and the current storage URL stays.
                if (!String.IsNullOrEmpty(value))
                {
                    BelnoZo.Business.API.BaseStorageApiTask<T>.log.Info("Updating Storage Api Url to: " + value);
                    _objWorkspace.StorageApiUrl = value;
                    // Writing the workspace back through the factory keeps the new URL for later
                    // tasks that load this workspace.
                    WorkspaceFactory.getInstance().Update(_objWorkspace);
                }
            }
        }
     
    }

    public abstract class BaseStorageLoggedOnApiTask<T> : BaseStorageApiTask<T> where T : BaseApiResponse
    {

        public BaseStorageLoggedOnApiTask(Workspace pWorkspace, Account pAccount) : base(pWorkspace)
        {
            if (pAccount == null)
            {
                throw new ArgumentException("Account parameter cannot be null!");
            }

            setAccount(pAccount);
            // The token may still be empty here; sendAsync then logs on before sending.
            StringArguments["Token"] = _objAccount.Token;
        }

        public BaseStorageLoggedOnApiTask(string pWorkspaceName, Account pAccount) : base(pWorkspaceName)
        {
            if (pAccount == null)
            {
                throw new ArgumentException("Account parameter cannot be null!");
            }
            setAccount(pAccount);
            StringArguments["Token"] = _objAccount.Token;
        }

        public override void sendAsync()
        {
            // The constructors always add the "Token" key, so this checks only for a null, empty
            // or whitespace-only token; whitespace counts as missing, unlike the controller
            // variant's IsNullOrEmpty check.
            if (StringArguments.ContainsKey("Token") && String.IsNullOrWhiteSpace(StringArguments["Token"]) && _objAccount != null)
            {
                // Need to get a token, to do this we need the Logon Task
                LogonApiTask objApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(_objAccount);



                objApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler((sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        this.StringArguments["Token"] = this._objAccount.Token;
                    }
                    // The request is sent even when the logon failed; the server's answer then
                    // goes through handle.
                    base.sendAsync();
                });
                // ADFS accounts on a machine that is not in an Active Directory domain log on with
                // their SAML username and password; every other case uses the plain logon send.
                if (_objAccount.AuthMethod == AuthMethod.ADFS && !DaldeNor.CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                {
                    objApiTask.sendAsync(_objAccount.SamlUsername, _objAccount.Password);
                }
                else
                {
                    objApiTask.sendAsync();
                }

            }
            else
            {
                base.sendAsync();
            }
        }

        /// <summary>
        /// Limits the invalid-token retry to one per task instance; it is never reset.
        /// </summary>
        private bool _blnTokenRenewed;

        /// <summary>
        /// Same retry as the controller task: one logon, then a resend through sendAsync; a token
        /// rejected again goes to the normal handling. A logon failure is reported with the logon's
        /// status and message.
        /// </summary>
        public override void handle(BaseApiResponse pResponse, string pResponseUrl)
        {
            if (!pResponse.Success && pResponse.Status == (int)ResultCode.InvalidToken && _objAccount != null && !_blnTokenRenewed)
            {
                _blnTokenRenewed = true;
               
                // This is a request that requires a token but we seem to have used an invalid one. Request a new token and then try again.
                LogonApiTask objLogonApiTask = ApiTaskFactory.getInstance().CreateLogonApiTask(_objAccount);
                objLogonApiTask.OnApiMsgHandled += new BaseApiTask<LogonApiResponse>.ApiMsgHandledEventHandler((sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        this.StringArguments["Token"] = this._objAccount.Token;
                        // With the renewed token set, sendAsync sends directly and the answer
                        // comes back through handle, where the set flag prevents a second logon.
                        this.sendAsync();
                    }
                    else
                    {
                        pResponse.Message = e.Response.Message;
                        pResponse.Status = e.Response.Status;
                        base.handle(pResponse, pResponseUrl);
                    }
                });

                if (_objAccount.AuthMethod == AuthMethod.ADFS && !DaldeNor.CurrentEnvironment.IsPartOfActiveDirectoryDomain)
                {
                    objLogonApiTask.sendAsync(_objAccount.SamlUsername, _objAccount.Password);
                }
                else
                {
                    objLogonApiTask.sendAsync();
                }
                // Returning skips base.handle, so runHandler and OnApiMsgHandled wait for the
                // resend or the failed logon.
                return;
            }

            base.handle(pResponse, pResponseUrl);
        }
    }
}
