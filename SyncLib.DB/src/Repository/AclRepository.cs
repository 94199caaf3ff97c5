using DB.Data;
using DB.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    /// <summary>
    /// The AclRepository 
    /// </summary>
    public abstract class AclRepository : Repository<Acl>, IAclRepository
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="context">The BraberiaContext</param>
        public AclRepository(IBraberiaContext context) : base(context)
        {
        }

        /// <summary>
        /// Gets the paths which are I allowed to see
        /// </summary>
        /// <param name="pAccountNames">Provided User Accounts via Soap User Headers</param>
        /// <param name="pWorkspaceName">Provided WorkspaceName via Soap Headers</param>
        /// <returns>List of allowed Paths</returns>
        public List<string> GetPaths(List<string> pAccountNames, string pWorkspaceName)
        {
            // Get already drops LicenseExpired and None entries, so those accounts count as having
            // no entries here.
            var acls = Get(pAccountNames, pWorkspaceName);
            var paths = acls.Select(a => a.Path).ToList();
            //für User mit null Wert bei einem Pfad in Liste soll die Root gesendet werden
            if (acls.Count() == 0)
            {
                return new List<string>();
            }
            if (paths.Any(a => a == null || a == "/" || a == string.Empty))
            {
                // A single empty string stands for the root. It is returned
                // when any matching entry has a null, empty or "/" path, so one root grant
                // hides all narrower paths.
                return new List<string>() { "" };
            }
            else
            {
                return paths;
            }
        }

        /// <summary>
        /// Get Permissions for user
        /// </summary>
        /// <param name="pAccounts">Accounts the user wears</param>
        /// <param name="pWorkspaceName">WorkspaceName</param>
        /// <returns>List of Acl</returns>
        public List<Acl> Get(List<string> pAccounts, string pWorkspaceName)
        {
            // Matches on the stored AccessType name, so renaming LicenseExpired or None in the
            // enum would let those rows through.
            return Find(a => pAccounts.Contains(a.AccountName) && a.WorkspaceName == pWorkspaceName
                                                               && a.AccessType != nameof(AccessType.LicenseExpired) &&
                                                               a.AccessType != nameof(AccessType.None)).ToList();
        }

        /// <summary>
        /// Check if the user has required access or not
        /// </summary>
        /// <param name="pWorkspaceName">The WorkspaceName</param>
        /// <param name="pAccounts">The User Accounts</param>
        /// <param name="pPath">The path to check</param>
        /// <param name="pRequiredAccess">The required access (read etc)</param>
        /// <returns>true if the required access is granted</returns>
        public bool HasRequiredAccess(string pWorkspaceName, List<string> pAccounts, string pPath,
            AccessType pRequiredAccess)
        {
            // Unlike Get, this does not filter out LicenseExpired or None; such rows fall through
            // the switch below without granting anything.
            var acls = Find(a => pAccounts.Contains(a.AccountName) && a.WorkspaceName == pWorkspaceName).ToList();
            if (acls.Count == 0)
                return false;

            // An entry applies when its path is empty or is a prefix of pPath ending at a "/". The match is
            // case-sensitive, and "/a" does not match "/ab".
            acls = acls.Where(a => string.IsNullOrEmpty(a.Path) || pPath.StartsWith(a.Path, StringComparison.CurrentCulture)
                && (pPath.Length == a.Path.Length || a.Path.EndsWith("/") || pPath[a.Path.Length] == '/')).ToList();

            foreach (var acl in acls)
            {
                // The first matching ReadWrite entry grants any request. ReadOnly grants ReadOnly
                // and PreviewOnly, and PreviewOnly grants only itself. Other values never grant.
                switch (acl.AccessType)
                {
                    case "ReadWrite":
                        {
                            return true;
                        }

                    case "ReadOnly":
                        {
                            if (pRequiredAccess.ToString() == AccessType.ReadOnly.ToString() || pRequiredAccess.ToString() == AccessType.PreviewOnly.ToString())
                            {
                                return true;
                            }

                            break;
                        }

                    case "PreviewOnly":
                        {
                            if (pRequiredAccess.ToString() == AccessType.PreviewOnly.ToString())
                            {
                                return true;
                            }

                            break;
                        }
                }

            }
            return false;
        }

        /// <summary>
        /// Finds the User with the highest Permission and returns the Username
        /// </summary>
        /// <param name="pAcls">The Acls</param>
        /// <returns>Username</returns>
        public string GetUserWithHighestPermissions(List<Acl> pAcls)
        {
            var username = "";
            // Returns an empty string, not null, when no entries are given or none match a tier.
            if (pAcls.Count() == 0)
            {
                return username;
            }

            // The order sets priority: a ReadWrite entry on the root, then any ReadWrite, then
            // ReadOnly, then PreviewOnly. The first entry in list order wins each tier.
            var readWrite = pAcls.Where(a => a.AccessType == AccessType.ReadWrite.ToString());
            username = readWrite.Where(a => a.Path == null || a.Path == "/" || a.Path == string.Empty).Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (username != "")
                return username;
            username = readWrite.Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (username != "")
                return username;

            
            username = pAcls.Where(a => a.AccessType == AccessType.ReadOnly.ToString()).Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (username != "")
                return username;

            username = pAcls.Where(a => a.AccessType == AccessType.PreviewOnly.ToString()).Select(a => a.AccountName).FirstOrDefault() ?? "";
            return username;
        }

        /// <summary>
        /// Gets the user with higherst permission, but first try to get the userName which access the given path
        /// </summary>
        /// <param name="pAcls">The Acls</param>
        /// <param name="pRelativePath">The path</param>
        /// <returns>The userName</returns>
        public string GetUserWithHighestPermissionsForPath(List<Acl> pAcls, string pRelativePath)
        {
            var username = "";
            if (pAcls.Count() == 0)
            {
                return username;
            }

            // The path and each entry's path are compared after their outer slashes are trimmed.
            var readWrite = pAcls.Where(a => a.AccessType == AccessType.ReadWrite.ToString());
            username = readWrite.Where(a => a.Path == null || a.Path == "/" || a.Path == string.Empty).Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (username != "")
                return username;

            foreach (Acl acl in readWrite)
            {
                // An entry matches when its trimmed path equals the path or is a leading run of
                // whole segments of it. For example, entry "a/b" matches "a/b/c", but "/b/" does not.
                if (IsPathWithin(pRelativePath, acl.Path))
                {
                    return acl.AccountName;
                }
            }

            foreach (Acl acl in pAcls.Where(a => a.AccessType == AccessType.ReadOnly.ToString()))
            {
                if (IsPathWithin(pRelativePath, acl.Path))
                {
                    return acl.AccountName;
                }
            }

            foreach (Acl acl in pAcls.Where(a => a.AccessType == AccessType.PreviewOnly.ToString()))
            {
                if (IsPathWithin(pRelativePath, acl.Path))
                {
                    return acl.AccountName;
                }
            }
            return username;
        }

        private static bool IsPathWithin(string pPath, string pAclPath)
        {
            var aclPath = (pAclPath ?? string.Empty).Trim('/');
            var path = (pPath ?? string.Empty).Trim('/');
            return aclPath.Length == 0 || path == aclPath || path.StartsWith(aclPath + "/", StringComparison.CurrentCulture);
        }
    }
}
