using Client.Accounts;
using Client.Accounts.Events;
using BelnoZo.Business;
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.Accounts
{
    /// <summary>
    /// Gives the dashboard the signed-in and signed-out accounts of one workspace, looked up by
    /// name on each call.
    /// </summary>
    public class DashboardAccounts : IClientAccounts, ILocalAccountController
    {
        private string workspaceName;

        public DashboardAccounts(string pWorkspaceName)
        {
            this.workspaceName = pWorkspaceName;
        }

        public List<IClientAccount> GetLoggedOffAccounts()
        {
            List<IClientAccount> ret = new List<IClientAccount>();

            // The workspace is fetched again on every call, so a rename after construction is seen
            // only if the name still matches.
            Workspace workspace = WorkspaceFactory.getInstance().getByName(this.workspaceName);

            // Logged-off accounts come back as IDs first and are then loaded in one batch through
            // GetByIDs.
            var accounts = AccountFactory.getInstance().getAllLoggedOffAccountIDsByWorkspace(workspace.ID);

            var acs = AccountFactory.getInstance().GetByIDs(accounts);

            foreach (Account account in acs)
            {
                // Logged-off accounts carry no token, and the last two constructor values are
                // always empty strings.
                ClientAccount acc = new ClientAccount(account.ID, account.Email, account.Password, account.ServerUserName,"","");

                ret.Add(acc);
            }

            return ret;
        }

        public List<IClientAccount> GetLoggedOnAccounts()
        {
            List<IClientAccount> ret = new List<IClientAccount>();

            Workspace workspace = WorkspaceFactory.getInstance().getByName(this.workspaceName);

            List<Account> accounts = AccountFactory.getInstance().getAllLoggedOnAccountsByWorkspace(workspace);

            foreach (Account account in accounts)
            {
                // Built the same way as the logged-off list, but the stored token is copied onto
                // the client account.
                ClientAccount acc = new ClientAccount(account.ID, account.Email, account.Password, account.ServerUserName, "", "");
                acc.SetToken(account.Token);
               
                ret.Add((IClientAccount)acc);
            }

            return ret;
        }

        public event EventHandler<AccountsChangedEventArgs> AccountsChanged;

        /// <summary>
        /// Only sets the flag; a second call returns early and nothing else is released.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposed) return;

            disposed = true;
        }

        private bool disposed;
    }
}
