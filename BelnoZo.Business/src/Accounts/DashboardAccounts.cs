/*
 * Exposes the business layer's accounts for one workspace, named at construction, through the
 * client account interfaces. Each query resolves the workspace by name again and rebuilds its list
 * from AccountFactory, so results follow the factory with no copy kept here. An unknown workspace
 * yields empty lists. GetAll, the lookups, the Logon overloads and the local-account views all
 * build on the two list methods, and each add, remove and update method throws.
 */
using Client.Accounts;
using Client.Accounts.Events;
using BelnoZo.Business;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoZo.Business.Accounts
{
    public class DashboardAccounts : IClientAccounts, ILocalAccountController
    {
        /// <summary>
        /// Only a name is kept, not a Workspace, so each call resolves it afresh.
        /// </summary>
        private string workspaceName;

        public DashboardAccounts(string pWorkspaceName)
        {
            this.workspaceName = pWorkspaceName;
        }

        public List<IClientAccount> GetLoggedOffAccounts()
        {
            List<IClientAccount> ret = new List<IClientAccount>();

            Workspace workspace = WorkspaceFactory.getInstance().getByName(this.workspaceName);
            if (workspace == null)
            {
                return ret;
            }

            // Works in two steps: the factory first gives the IDs of logged-off accounts, then
            // GetByIDs turns them into Account objects.
            var accounts = AccountFactory.getInstance().getAllLoggedOffAccountIDsByWorkspace(workspace.ID);

            var acs = AccountFactory.getInstance().GetByIDs(accounts);

            foreach (Account account in acs)
            {
                // Unlike the logged-on list, no token is copied onto these entries.
                ClientAccount acc = new ClientAccount(account.ID, account.Email, account.Password, account.ServerUserName,"","");

                ret.Add(acc);
            }

            return ret;
        }

        public List<IClientAccount> GetLoggedOnAccounts()
        {
            List<IClientAccount> ret = new List<IClientAccount>();

            Workspace workspace = WorkspaceFactory.getInstance().getByName(this.workspaceName);
            if (workspace == null)
            {
                return ret;
            }

            List<Account> accounts = AccountFactory.getInstance().getAllLoggedOnAccountsByWorkspace(workspace);

            foreach (Account account in accounts)
            {
                ClientAccount acc = new ClientAccount(account.ID, account.Email, account.Password, account.ServerUserName, "", "");
                // Only logged-on entries carry the account's token.
                acc.SetToken(account.Token);
               
                ret.Add(acc);
            }

            return ret;
        }

        public event EventHandler<AccountsChangedEventArgs> AccountsChanged;

        // Added: the rest of IClientAccounts/ILocalAccountController, over the same business-layer accounts. The
        // accounts are read on every call and belong to the business layer, so this view is read-only.

        public void Load()
        {
        }

        /// <summary>
        /// Logged-on accounts come first, so the FirstOrDefault lookups below prefer the logged-on
        /// entry if an ID appears in both lists; each call looks up the workspace twice.
        /// </summary>
        public List<IClientAccount> GetAll() => GetLoggedOnAccounts().Concat(GetLoggedOffAccounts()).ToList();

        public IClientAccount GetAccountById(Guid id) => GetAll().FirstOrDefault(a => a.ID == id);

        /// <summary>
        /// Email matching ignores case (ordinal), e.g. "ABC" matches "abc"; the server-user-name
        /// lookup below is exact and case-sensitive.
        /// </summary>
        public IClientAccount GetAccountByEmail(string pEmail) => GetAll().FirstOrDefault(a => string.Equals(a.Email, pEmail, StringComparison.OrdinalIgnoreCase));

        public IClientAccount GetAccountByServerServerName(string pServerUserName) => GetAll().FirstOrDefault(a => a.ServerUserName == pServerUserName);

        /// <summary>The paths the workspace's accounts have permissions on.</summary>
        public List<string> GetPathPermissionsForWorkspace(string workspaceName)
        {
            // Uses its argument, not the name given to the constructor, so it can report on any
            // workspace; an unknown one gives an empty list.
            Workspace workspace = WorkspaceFactory.getInstance().getByName(workspaceName);
            // Distinct uses the default string comparer, so paths that differ only in case stay
            // separate.
            return workspace == null ? new List<string>()
                : PermissionFactory.getInstance().getHighestPermissionsForWorkspace(workspace).Select(p => p.RelativePath).Distinct().ToList();
        }

        /// <summary>The workspace's accounts are logged on by the business layer; these are the ones that are.</summary>
        public IEnumerable<IClientAccount> Logon() => GetLoggedOnAccounts();

        /// <summary>
        /// Logs nothing on: it keeps the currently logged-on accounts whose ID is in the given set,
        /// so requested accounts that are logged off are dropped from the result.
        /// </summary>
        public IEnumerable<IClientAccount> Logon(IEnumerable<IClientAccount> accounts) => GetLoggedOnAccounts().Where(a => accounts.Any(b => b.ID == a.ID)).ToList();

        public IEnumerable<IClientAccount> Logon(IEnumerable<LocalAccount> accounts) => GetLoggedOnAccounts().Where(a => accounts.Any(b => b.ID == a.ID)).ToList();

        public List<LocalAccount> GetLocalAccounts() => GetAll().Select(a => new LocalAccount(a.ID, a.Email, a.EncryptedPassword, a.ServerUserName, a.CryptKey, "")).ToList();

        public List<LocalAccount> GetRememberMeLocalAccounts() => GetLocalAccounts().Where(l => !string.IsNullOrEmpty(l.Password)).ToList();

        public void Add(IClientAccount pAccount) => throw ReadOnly();
        public void AddRange(IEnumerable<IClientAccount> pAccounts) => throw ReadOnly();
        public void Remove(IClientAccount pAccount) => throw ReadOnly();
        public void Remove(string pEmail) => throw ReadOnly();
        public void UpdateAccount(Guid id) => throw ReadOnly();
        public void UpdateAccount(IClientAccount pAccount) => throw ReadOnly();

        static NotSupportedException ReadOnly() => new NotSupportedException("The dashboard's accounts are kept by the business layer (AccountFactory)");

        protected void Dispose(bool disposing)
        {
            if (disposed) return;

            disposed = true;
        }

        private bool disposed;
    }
}
