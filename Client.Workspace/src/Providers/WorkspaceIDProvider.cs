/*
 * Reports which accounts holding an access entry for one workspace are logged on or off. Both
 * queries walk that workspace's ACL entries, look up each entry's account, skip null entries and
 * unknown accounts, and split by logon state. Being iterators, they run lookups only while
 * enumerated, so results reflect state at that moment.
 */
using Accounts;
using AccessControl;
using Client.Accounts;
using Client.Workspace.Acl;
using System;
using System.Collections.Generic;

namespace Client.Workspace.Providers
{
    public class WorkspaceIDProvider : IAccountIDProvider
    {
        IAcls acls;
        IClientAccounts accounts;
        Guid workspacID;

        public WorkspaceIDProvider(Guid workspacID, IClientAccounts accounts, IAcls acls)
        {
            this.acls = acls;
            this.accounts = accounts;
            this.workspacID = workspacID;
        }

        public IEnumerable<Guid> GetLoggedOffAccountIDs()
        {
            foreach (var acl in acls.GetByWorkspace(workspacID))
            {
                if (acl == null)
                    continue;

                // An account named by several entries for this workspace is yielded once per
                // entry, since nothing removes duplicates.
                IClientAccount account = accounts.GetAccountById(acl.AccountID);
                if (account == null)
                    continue;

                if (account.IsLoggedOn == false)
                    yield return account.ID;
            }
        }

        public IEnumerable<Guid> GetLoggedOnAccountIDs()
        {
            foreach (var acl in acls.GetByWorkspace(workspacID))
            {
                if (acl == null)
                    continue;

                IClientAccount account = accounts.GetAccountById(acl.AccountID);
                if (account == null)
                    continue;

                if (account.IsLoggedOn == true)
                    yield return account.ID;
            }
        }
    }
}
