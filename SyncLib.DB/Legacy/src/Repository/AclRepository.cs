/*
 * Reads access-control rows for accounts in a workspace and answers three questions: which paths
 * are visible, whether a path allows a required access level, and which account holds the
 * strongest grant. Access levels are stored as text and ranked ReadWrite over ReadOnly over
 * PreviewOnly. IsWithinAclPath decides path scope for both the access check and the per-path
 * account lookup.
 */
using DB.Data;
using DB.Repository;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;
using System.Linq;
 

namespace SyncLib.DB.Repository
{
    public abstract class AclRepository : Repository<Acl>, IAclRepository
    {
        public AclRepository(IBraberiaContext context) : base(context)
        { }

        /// <summary>
        /// An empty result gives no paths; any root-level ACL (null, empty or "/") collapses to a
        /// single empty string, meaning the whole workspace is visible.
        /// </summary>
        public List<string> GetPaths(List<string> pAccountNames, string pWorkspaceName)
        {
            // Reads through Get, so rows whose access type is LicenseExpired or None never
            // contribute a path.
            List<Acl> acls = Get(pAccountNames, pWorkspaceName);
            List<string> returnList = acls.Select(a => a.Path).ToList();
            if (acls.Count() == 0)
                return new List<string>();
            if (returnList.Any(a => a == null || a == "/" || a == String.Empty))
                return new List<string>() { "" };
            return returnList;
        }

        public List<Acl> Get(List<string> pAccounts, string pWorkspaceName)
        {
            // Matches any of the given account names in this exact workspace and drops rows whose
            // access type text is LicenseExpired or None.
            return Find(a => pAccounts.Contains(a.AccountName) && a.WorkspaceName == pWorkspaceName && a.AccessType != "LicenseExpired" && a.AccessType != "None").ToList();
        }


        /// <summary>
        /// Checks whether any of the given accounts has a permission
        /// </summary>
        /// <param name="pWorkspaceName">Workspace to check</param>
        /// <param name="pAccounts">Accounts to check the path against</param>
        /// <param name="pPath">Path to check the acl against</param>
        /// <param name="pRequiredAccess">The required permission type to check against</param>
        public bool HasRequiredAccess(string pWorkspaceName, List<string> pAccounts, string pPath, AccessType pRequiredAccess)
        {
            // Unlike Get, this query keeps LicenseExpired and None rows; they fall through the
            // switch below without granting anything.
            List<Acl> acls = Find(a => pAccounts.Contains(a.AccountName) && a.WorkspaceName == pWorkspaceName).ToList();

            // We can return false if we can't find any ACLs
            if (acls.Count == 0)
            {
                return false;
            }

            // Throw away some  ACL Models that don't apply
            acls = acls.Where(a => IsWithinAclPath(pPath, a.Path)).ToList();

            // Returns true as soon as any applicable row suffices, so row order does not change
            // the result. The required level is compared by its enum name, e.g. a ReadOnly row
            // satisfies a ReadOnly requirement but not a ReadWrite one.
            foreach (Acl acl in acls)
            {
                switch (acl.AccessType)
                {
                    case "ReadWrite":
                        return true;
                    case "ReadOnly":
                        if (pRequiredAccess.ToString() == "ReadOnly" || pRequiredAccess.ToString() == "PreviewOnly")
                        {
                            return true;
                        }
                        break;
                    case "PreviewOnly":
                        if (pRequiredAccess.ToString() == "PreviewOnly")
                        {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty ACL path covers everything. Otherwise the path must start with the ACL
        /// path (ordinal, case-sensitive) at a separator boundary and contain no ".." segment. For
        /// example, ACL path "docs" accepts "docs" and "docs/a.txt" but rejects "docsX/a.txt" and
        /// "docs/../x". pPath must not be null.
        /// </summary>
        private static bool IsWithinAclPath(string pPath, string pAclPath)
        {
            if (String.IsNullOrEmpty(pAclPath))
                return true;
            if (!pPath.StartsWith(pAclPath, StringComparison.Ordinal))
                return false;
            string rest = pPath.Substring(pAclPath.Length);
            bool aclEndsWithSeparator = pAclPath.EndsWith("/") || pAclPath.EndsWith("\\");
            if (rest.Length > 0 && !aclEndsWithSeparator && rest[0] != '/' && rest[0] != '\\')
                return false;
            return !rest.Split('/', '\\').Any(s => s == "..");
        }

        /// <summary>
        /// Picks the first account in list order by priority: a ReadWrite row at the root (null,
        /// empty or "/"), then any ReadWrite row, then ReadOnly, then PreviewOnly. Outside the root
        /// check, paths are ignored; an empty list, or one with no such rows, gives an empty
        /// string.
        /// </summary>
        public string GetUserWithHighestPermissions(List<Acl> pAcls)
        {
            string acclName = "";
            if (pAcls.Count() == 0)
                return acclName;

            var max1 = pAcls.Where(a => a.AccessType == "ReadWrite"); ;
            acclName = max1.Where(a => a.Path == null || a.Path == "/" || a.Path == String.Empty).Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (acclName != "")
                return acclName;
            acclName = max1.Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (acclName != "")
                return acclName;
            acclName = pAcls.Where(a => a.AccessType == "ReadOnly").Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (acclName != "")
                return acclName;
            acclName = pAcls.Where(a => a.AccessType == "PreviewOnly").Select(a => a.AccountName).FirstOrDefault() ?? "";

            return acclName;

        }

        /// <summary>
        /// Same priority order as GetUserWithHighestPermissions, but after the root ReadWrite step
        /// each row must cover pRelativePath. A ReadOnly or PreviewOnly row whose path is null or
        /// "/" trims to empty and so covers every path.
        /// </summary>
        public string GetUserWithHighestPermissionsForPath(List<Acl> pAcls, string pRelativePath)
        {
            string acclName = "";
            if (pAcls.Count() == 0)
                return acclName;

            var max1 = pAcls.Where(a => a.AccessType == "ReadWrite"); ;
            acclName = max1.Where(a => a.Path == null || a.Path == "/" || a.Path == String.Empty).Select(a => a.AccountName).FirstOrDefault() ?? "";
            if (acclName != "")
                return acclName;

            foreach (Acl acl in max1)
            {
                // Matches when the trimmed ACL path is the path or one of its leading folders,
                // e.g. "/docs/" matches "docs/b.txt" but not "a/docs/b.txt".
                if (IsWithinAclPath(pRelativePath.Trim('/'), acl.Path?.Trim('/')))
                {
                    return acl.AccountName;
                }
            }

            // Reached only when no ReadWrite row covers the path.
            foreach (Acl acl in pAcls.Where(a => a.AccessType == "ReadOnly"))
            {
                if (IsWithinAclPath(pRelativePath.Trim('/'), acl.Path?.Trim('/')))
                {
                    return acl.AccountName;
                }
            }

            // Last tier; if nothing matches here, the method returns the empty string.
            foreach (Acl acl in pAcls.Where(a => a.AccessType == "PreviewOnly"))
            {
                if (IsWithinAclPath(pRelativePath.Trim('/'), acl.Path?.Trim('/')))
                {
                    return acl.AccountName;
                }
            }

            return acclName;

        }
    }
}
