/*
 * Holds, for one relative path, the permission each account has on it, and combines those entries
 * into answers about what is allowed on the path. Entries are keyed by account ID, so each account
 * has at most one. A sync pass can mark accounts dirty with SetAccountsDirty, clear the mark by
 * re-sending them through AddOrUpdatePermission, and then enumerate CleanUp to remove the accounts
 * still marked. The Allow* and Highest* queries count only accounts flagged logged on through
 * SetAccountLoggedOnStatus, though logged-off accounts with Allow still raise the access result to
 * Read.
 */
using IO.Path;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SyncLib.DB;

namespace AccessControl.Path
{
    internal class PathPermission : IPathPermission
    {
        public IRelativePath Path { get; private set; }
        public bool IsEmpty => permissionAccounts.IsEmpty;
        public int Count => permissionAccounts.Count();

        /// <summary>
        /// One entry per account ID; a new entry starts logged off and not dirty.
        /// </summary>
        ConcurrentDictionary<Guid, PathPermissionAccount> permissionAccounts = new ConcurrentDictionary<Guid, PathPermissionAccount>();

        public PathPermission(IRelativePath path)
        {
            Path = path;
        }

        /// <summary>
        /// Existing accounts go through the entry's Update, which also clears its dirty mark, so
        /// they survive the next CleanUp; unknown accounts get a new entry and an add result.
        /// </summary>
        public AddOrUpdateResult AddOrUpdatePermission(Guid accountID, IPermission permission)
        {
            if (permissionAccounts.ContainsKey(accountID))
            {
                if (permissionAccounts.TryGetValue(accountID, out PathPermissionAccount pathPermissionAccount))
                {
                    return pathPermissionAccount.Update(permission);
                }
            }

            permissionAccounts.TryAdd(accountID, new PathPermissionAccount(accountID, permission));
            return AddOrUpdateResult.GetAddResult(permission);
        }

        public void SetAccountsDirty(IEnumerable<Guid> accountIDs)
        {
            var pathPermissionAccountsWithAccountsToDirty = permissionAccounts.Where(kv => accountIDs.Any(id => id.Equals(kv.Key))).Select(kv => kv.Value);
            foreach (var el in pathPermissionAccountsWithAccountsToDirty)
            {
                el.SetDirty();
            }
        }

        /// <summary>
        /// Lazy iterator: nothing is removed until the caller enumerates it, and each yielded
        /// permission belongs to an entry that has just been removed.
        /// </summary>
        public IEnumerable<IPermission> CleanUp()
        {
            var dirtyPermissionKeys = permissionAccounts
                                        .Where(p => p.Value.IsDirty)
                                        .Select(p => p.Key);

            foreach(var key in dirtyPermissionKeys)
            {
                if(permissionAccounts.TryRemove(key, out PathPermissionAccount pathPermissionAccount))
                {
                    yield return pathPermissionAccount.Permission;
                }
            }
        }

        /// <summary>
        /// Removes the account's whole entry, whatever permission is passed.
        /// </summary>
        public void RemovePermission(Guid accountID, IPermission permission)
        {
            if (permissionAccounts.ContainsKey(accountID))
            {
                permissionAccounts.TryRemove(accountID, out PathPermissionAccount pathPermissionAccount);
            }
        }

        /// <summary>
        /// Keys are unique, so at most one entry is updated; an unknown account ID changes nothing.
        /// </summary>
        public void SetAccountLoggedOnStatus(Guid accountID, bool status)
        {
            foreach(var pa in permissionAccounts.Where(pa => pa.Key.Equals(accountID)))
            {
                pa.Value.SetLoggedOnStatus(status);
            }
        }
        /// <summary>
        /// True only if some logged-on account's permission allows widgets; an empty path or one
        /// with only logged-off accounts gives false.
        /// </summary>
        public bool AllowWidget()
        {
            if(IsEmpty)
            {
                return false;
            }
            return permissionAccounts.Any(ppa => ppa.Value.LoggedOn && ppa.Value.Permission.AllowWidget);
        }
        public bool AllowFolderLink()
        {
            if (IsEmpty)
            {
                return false;
            }
            return permissionAccounts.Any(ppa => ppa.Value.LoggedOn && ppa.Value.Permission.AllowFolderLink);
        }
        public bool AllowInvite()
        {
            if (IsEmpty)
            {
                return false;
            }
            return permissionAccounts.Any(ppa => ppa.Value.LoggedOn && ppa.Value.Permission.AllowInvite);
        }
        public bool AllowEmail2Folder()
        {
            if (IsEmpty)
            {
                return false;
            }
            return permissionAccounts.Any(ppa => ppa.Value.LoggedOn && ppa.Value.Permission.AllowEmail2Folder);
        }
        /// <summary>
        /// Only logged-on accounts count, ranked Admin, then SuperUser, then User; if no account is
        /// logged on, the result is Unknown.
        /// </summary>
        public AccountType HighestAccountType()
        {
            if (IsEmpty)
            {
                return AccountType.Unknown;
            }

            var accountTypeGroupedPermissions = permissionAccounts.Where(ppa => ppa.Value.LoggedOn).GroupBy(ppa => ppa.Value.Permission.AccountType);
            if (accountTypeGroupedPermissions.Any(g => g.Key == AccountType.Admin))
            {
                return AccountType.Admin;
            }
            if (accountTypeGroupedPermissions.Any(g => g.Key == AccountType.SuperUser))
            {
                return AccountType.SuperUser;
            }
            if (accountTypeGroupedPermissions.Any(g => g.Key == AccountType.User))
            {
                return AccountType.User;
            }

            return AccountType.Unknown;
        }

        /// <summary>
        /// Precedence: a logged-on Allow gives Allow; a logged-off Allow or any Read gives Read;
        /// any logged-on account gives Read. For example, a logged-on Deny plus a logged-off Allow
        /// gives Read, and only logged-off Deny entries give Deny.
        /// </summary>
        public AccessType HighestAccessType()
        {
            if (IsEmpty)
            {
                return AccessType.Deny;
            }

            // Ordering by LoggedOn puts logged-off groups first, since false sorts before true;
            // Any here does not depend on that order.
            var prDic = permissionAccounts
                                    .GroupBy(ppa => new { ppa.Value.LoggedOn, ppa.Value.Permission.AccessType })
                                    .OrderBy(g => g.Key.LoggedOn);

            if (prDic.Any(g => g.Key.LoggedOn && g.Key.AccessType == AccessType.Allow))
            {
                return AccessType.Allow;
            }
            if (prDic.Any(g => !g.Key.LoggedOn && g.Key.AccessType == AccessType.Allow))
            {
                return AccessType.Read;
            }
            if (prDic.Any(g => g.Key.AccessType == AccessType.Read))
            {
                return AccessType.Read;
            }
            if (prDic.Any(g => g.Key.LoggedOn))
            {
                return AccessType.Read;
            }

            return AccessType.Deny;
        }

        /// <summary>
        /// Chooses by access type, not account type, in four steps: a logged-on Allow entry as is,
        /// then a logged-off Allow entry reported as Allow, then any Read entry, then any
        /// logged-off entry reported as Allow. If nothing matches, an empty PermissionInfo is
        /// returned.
        /// </summary>
        public PermissionInfo GetPermissioWithHighestAccountType()
        {
            if(IsEmpty)
            {
                return new PermissionInfo();
            }

            var prDic = permissionAccounts
                                    .GroupBy(ppa => new { ppa.Value.LoggedOn, ppa.Value.Permission.AccessType })
                                    .OrderBy(g => g.Key.LoggedOn);

            var prDicGroup = prDic.FirstOrDefault(g => g.Key.LoggedOn && g.Key.AccessType == AccessType.Allow);
            if (prDicGroup != null)
            {
                var permissionAccount = prDicGroup.FirstOrDefault().Value;
                if (permissionAccount != null)
                {
                    return new PermissionInfo(permissionAccount.Permission);
                }
            }
          
            prDicGroup = prDic.FirstOrDefault(g => !g.Key.LoggedOn && g.Key.AccessType == AccessType.Allow);
            if (prDicGroup != null)
            {
                var permissionAccount = prDicGroup.FirstOrDefault().Value;
                if (permissionAccount != null)
                {
                    return new PermissionInfo(permissionAccount.Permission).ChangeAccessType(AccessType.Allow);
                }
            }

            // This predicate ignores LoggedOn, so the ordering above makes a logged-off Read group
            // win over a logged-on one.
            prDicGroup = prDic.FirstOrDefault(g => g.Key.AccessType == AccessType.Read);
            if (prDicGroup != null)
            {
                var permissionAccount = prDicGroup.FirstOrDefault().Value;
                if (permissionAccount != null)
                {
                    return new PermissionInfo(permissionAccount.Permission);
                }
            }

            prDicGroup = prDic.FirstOrDefault(g => !g.Key.LoggedOn);
            if (prDicGroup != null)
            {
                var permissionAccount = prDicGroup.FirstOrDefault().Value;
                if (permissionAccount != null)
                {
                    return new PermissionInfo(permissionAccount.Permission).ChangeAccessType(AccessType.Allow);
                }
            }

            return new PermissionInfo();
        }

        /// <summary>
        /// Returns true only when an entry was removed and it held a non-null permission; otherwise
        /// permission is null.
        /// </summary>
        public bool TryRemoveAccount(Guid accountID, out IPermission permission)
        {
            permission = null;
            if(permissionAccounts.ContainsKey(accountID) && permissionAccounts.TryRemove(accountID, out PathPermissionAccount pathPermissionAccount))
            {
                permission = pathPermissionAccount.Permission;
            }
            return permission != null;
        }

        /// <summary>
        /// One header line for the path, then one tab-indented line per account, in the
        /// dictionary's enumeration order.
        /// </summary>
        public override string ToString()
        {
            string output = $"On path: {Path.Path}{Environment.NewLine}";
            foreach (var pa in permissionAccounts.Values)
            {
                output += $"\t{pa}{Environment.NewLine}";
            }
            return output;
        }

        public string ToVerboseString()
        {
            string output = $"On path: {Path.Path}{Environment.NewLine}";
            foreach (var pa in permissionAccounts.Values)
            {
                output += $"\t{pa.ToVerboseString()}{Environment.NewLine}";
            }
            return output;
        }
    }
}
