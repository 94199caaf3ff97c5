using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using DaldeNor;
using SyncLib.DB;
using System.Collections.Generic;
using System.Linq;

namespace DB.Client.Repository
{
    public class PermissionRepository : Repository<Permission>, IPermissionRepository
    {
        public PermissionRepository(IBraberiaContext context) : base(context)
        {
        }
        
        /// <summary>
        /// Returns an empty list when the account has no permissions.
        /// </summary>
        public List<Permission> GetPermissionsForAccount(Account pAccount)
        {
            return Find(permission => permission.AccountID == pAccount.ID).ToList();
        }

        /// <summary>
        /// Only accounts in pAccounts count. An empty account list yields an empty result. Ordering
        /// uses the access type enum value, not the AccessType string.
        /// </summary>
        public List<Permission> GetHighestPermissionsForWorkspaceAndAccounts(Workspace pWorkspace, List<Account> pAccounts)
        {
            var accountIDs = pAccounts.Select(a => a.ID);

            // find all permission entries for the workspace relevant accounts
            var qPermission = Find(
                                    p => p.WorkspaceID == pWorkspace.ID 
                                         && accountIDs.Contains(p.AccountID)
                            );
            
            // take for each path the first entry of the orderedByDescending AccessType, which is the highest permission
            var members = new List<Permission>();
            // Each distinct path re-queries qPermission, so one query runs per path on top of the
            // distinct query.
            foreach (var path in qPermission.Select(p => p.Path).Distinct())
            {
                members.Add(
                    qPermission.Where(p => p.Path == path) // use only the right entries for the path
                               .AsEnumerable()
                               .OrderByDescending(p => p.GetAccessType()) // order by access type
                               .First() // take the first entry, it has the highest AccessType
                );
            }

            return members;
        }
        
        // get permission list for all accounts. accounts can be the active account + the list of available accounts
        // if the same permission is in multiple accounts, use the one with the highest level
        public List<Permission> GetHighestPermissionsForAccounts(List<Account> pAccounts)
        {
            var permissions = new List<Permission>();
            
            // list up all the permissions of all accounts (even permissions from the same path and user!)
            foreach (var account in pAccounts)
            {
                permissions.AddRange(GetPermissionsForAccount(account));
            }
            
            // now filter them
            permissions = permissions.GroupBy(p => new { p.Path, p.WorkspaceID })  // group same paths + workspaceid
                .Select(                                                          // create new IEnumerable with new data
                    g => g.OrderByDescending(p => p.GetAccessType()).First()      // out of all permissions per group, take the one with the highest access type
                )
                .ToList();

            // return all permissions that are the highest from all accounts
            return permissions;            
        }
        /// <summary>
        /// Removes permissions across all accounts for the workspace. The removal is persisted only
        /// when the unit of work saves.
        /// </summary>
        public void DeleteForWorkspace(Workspace pWorkspace)
        {
            var qPermission = Find(p => p.WorkspaceID == pWorkspace.ID);
            RemoveRange(qPermission.ToList());
        }
    }
}
