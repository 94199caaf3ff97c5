/*
 * Lists the IDs of accounts tied to one workspace through its ACLs, split by whether each account
 * is currently logged on.
 */
using Client.Accounts;
using Client.Workspace.Acl;
using System;
using System.Collections.Generic;

namespace Client.Workspace.Providers
{
    public class WorkspaceAccountIDProvider : AccessControl.IAccountIDProvider
    {
        IAcls acls;
        IClientAccounts accounts;

        Guid workspacID;

        public WorkspaceAccountIDProvider(Guid workspacID, IClientAccounts accounts, IAcls acls)
        {
            this.acls = acls;
            this.accounts = accounts;
            this.workspacID = workspacID;
        }

        /// <returns>Account IDs, never null</returns>
        public IEnumerable<Guid> GetLoggedOffAccountIDs()
        {
            // The loop is lazy, so ACLs and logon state are read only when the result is
            // enumerated. Null ACLs and ACLs whose account cannot be found are skipped, so such
            // accounts appear in neither list. An account with two ACLs on the workspace is
            // yielded twice.
            foreach (var acl in acls.GetByWorkspace(workspacID))
            {
                if (acl == null)
                    continue;

                var acc = accounts.GetAccountById(acl.AccountID);

                if (acc != null && !acc.IsLoggedOn)
                {
                    yield return acc.ID;
                }
            }
        }

        /// <returns>Account IDs, never null</returns>
        public IEnumerable<Guid> GetLoggedOnAccountIDs()
        {
            foreach (var acl in acls.GetByWorkspace(workspacID))
            {
                if (acl == null)
                    continue;

                var acc = accounts.GetAccountById(acl.AccountID);

                // Same walk as GetLoggedOffAccountIDs with the logon test inverted.
                if (acc != null && acc.IsLoggedOn)
                {
                    yield return acc.ID;
                }
            }
        }
    }
}
