/*
 * Repository of Acl entities, queried per workspace by a list of account names.
 */
using DB.Repository;
using SyncLib.DB;
using System.Collections.Generic;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    public interface IAclRepository : IRepository<Acl>
    {
        List<string> GetPaths(List<string> pAccountNames, string pWorkspaceName);

        List<Acl> Get(List<string> pAccountNames, string pWorkspaceName);

        /// <summary>
        /// Checks the given accounts against pRequiredAccess for one path in the workspace.
        /// </summary>
        bool HasRequiredAccess(string pWorkspaceName, List<string> pAccounts, string pPath, AccessType pRequiredAccess);

        /// <summary>
        /// Picks an account from a list of Acl rows, either overall or for one relative path.
        /// </summary>
        string GetUserWithHighestPermissions(List<Acl> pAcls);

        string GetUserWithHighestPermissionsForPath(List<Acl> pAcls, string pRelativePath);
    }
}
