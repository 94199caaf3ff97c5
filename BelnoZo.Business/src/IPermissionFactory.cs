/*
 * Cached permissions keyed by workspace, account and relative path. They offer lookups of the
 * highest permission, per-account permissions and those of an access type, plus creation, deletion
 * and parsing from API XML.
 */
using System.Collections.Generic;
using System.Xml;
using Utilities;

namespace BelnoZo.Business
{
    public interface IPermissionFactory : ICachedFactory<Permission>
    {
        /// <summary>
        /// DashboardAccounts reads RelativePath from each item of this list.
        /// </summary>
        List<Permission> getHighestPermissionsForWorkspace(Workspace workspace);

        Permission getHighestPermissionsForWorkspace(Workspace workspace, string path);

        Permission getPermissionForAccountAndWorkspace(Account account, Workspace workspace);

        Permission getPermissionForAccountAndWorkspace(Account account, Workspace workspace, string path);

        Permission getPermissionForAccountAndWorkspace(System.Guid accountID, System.Guid workspaceID, string path);

        /// <summary>
        /// WorkspaceAccessType aliases share values, so READ passes the same argument as ReadOnly.
        /// </summary>
        List<Permission> getPermissionsForWorkspaceByAccesRight(Workspace workspace, WorkspaceAccessType accesType);

        List<Permission> getPermissionsForWorkspaceAndAccount(Workspace workspace, Account account);

        Permission CreateNew(System.Guid workspaceID, System.Guid accountID, string path);

        void deleteByAccount(Account account);

        void deleteByWorkspace(Workspace objWorkspace);

        List<Permission> createFromApiXml(XmlNode xmlNode, System.Guid workspaceID);
    }
}
