/*
 * Cached lookup of ACLs by account, workspace and AclState, alone or combined, optionally limited
 * to logged-on or logged-off accounts, plus a CleanUp step.
 */
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Business
{
    public interface IAclFactory : ICachedFactory<Acl>
    {
        List<Acl> getByAccount(Account objAccount);

        Acl getByAccountAndWorkspace(Account objAccount, Workspace objWorkspace);

        List<Acl> getByWorkspace(Workspace objWS);

        List<Acl> getByWorkspace(System.Guid wsId);

        /// <summary>
        /// AclState aliases share values (Applied and ACTIVE both equal Active, for example), so
        /// passing either name passes the same state.
        /// </summary>
        List<Acl> getByStatus(AclState pState);

        List<Acl> getByStatusAndAccount(AclState pState, Account pAcc);

        List<Acl> getByStatusAndWorkspace(AclState pState, Workspace pWs);

        List<Acl> getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState pState, Workspace pWs);

        List<Acl> getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState pState, Workspace pWs);

        List<Acl> getAclsForLoggedOnAccountsByStatus(AclState pState);

        List<Acl> getAclsForLoggedOnAccounts();

        void CleanUp();
    }
}
