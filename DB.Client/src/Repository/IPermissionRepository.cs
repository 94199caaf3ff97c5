/*
 * Permission queries: all permissions of one account, the highest permissions for a list of
 * accounts, optionally within one workspace, and removal of every permission tied to a workspace.
 */
using DB.Client.Entity;
using DB.Repository;
using System.Collections.Generic;

namespace DB.Client.Repository {
    public interface IPermissionRepository : IRepository<Permission> {

        List<Permission> GetPermissionsForAccount(Account pAccount);

        List<Permission> GetHighestPermissionsForWorkspaceAndAccounts(Workspace pWorkspace, List<Account> pAccounts);

        List<Permission> GetHighestPermissionsForAccounts(List<Account> pAccounts);

        void DeleteForWorkspace(Workspace pWorkspace);
    }
}
