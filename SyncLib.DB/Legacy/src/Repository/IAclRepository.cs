/*
 * ACL storage plus permission queries: paths and entries for a set of account names in a
 * workspace, a required-access check on a path, and the account with the highest permissions.
 */
using DB.Repository;
using SyncLib.DB.Models;
using System.Collections.Generic;

namespace SyncLib.DB.Repository
{
    public interface IAclRepository : IRepository<Acl>
    {
        List<string> GetPaths(List<string> pAccountNames, string pWorkspaceName);
        List<Acl> Get(List<string> pAccountNames, string pWorkspaceName);
        bool HasRequiredAccess(string pWorkspaceName, List<string> pAccounts, string pPath, AccessType pRequiredAccess);
        string GetUserWithHighestPermissions(List<Acl> pAcls);
        string GetUserWithHighestPermissionsForPath(List<Acl> pAcls, string pRelativePath);
    }
}
