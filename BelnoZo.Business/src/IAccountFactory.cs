/*
 * Cached lookup of accounts, filtered by logon state, workspace and the permissions an account
 * holds, plus creation of accounts from XML. Workspace filters come with three keys (the Workspace
 * object, its Guid or its name), and results come as Account objects, strings or Guid IDs. A
 * two-step read takes the logged-off IDs for a workspace and resolves them with GetByIDs.
 */
using System.Collections.Generic;
using System.Xml;
using Utilities;
using Accounts;

namespace BelnoZo.Business
{
    public interface IAccountFactory : ICachedFactory<Account>
    {
        Account createFromXml(XmlNode pXmlNode, string pPassword = null);

        /// <summary>
        /// Everything after the password is optional: salt is null, and AuthMethod.Idp and
        /// SamlType.IdpLink apply unless given.
        /// </summary>
        Account createFromApiXml(XmlNode pXmlNode, string pPassword, string salt=null, AuthMethod authmethod=AuthMethod.Idp, SamlType samlType = SamlType.IdpLink);

        List<Account> getAllLoggedOnAccountsByWorkspace(Workspace pWorkspace);

        Account getByEmail(string pEmail);

        Account getByName(string pName);

        Account getByServerUserName(string pServerUserName);

        List<Account> getLoggedOffAccounts();

        List<string> GetLoggedOnAccountEmails();

        List<Account> getLoggedOnAccounts();

        List<Account> getLoggedOnAccountsByWorkspace(Workspace pWorkspace);

        /// <summary>
        /// The string lists come keyed by Guid, name or Workspace; the ID list below is keyed by
        /// Guid only.
        /// </summary>
        List<string> getAllLoggedOnAccountStringsByWorkspace(System.Guid pWorkspaceId);

        List<string> getAllLoggedOnAccountStringsByWorkspaceName(string pWorkspaceName);

        List<string> getAllLoggedOnAccountStringsByWorkspace(Workspace pWorkspace);

        List<System.Guid> getAllLoggedOnAccountIDsByWorkspace(System.Guid pWorkspaceId);
        List<Account> getLoggedOffAccountsByWorkspace(Workspace pWorkspace);

        List<string> getAllLoggedOffAccountStringsByWorkspace(System.Guid pWorkspaceId);

        List<string> getAllLoggedOffAccountStringsByWorkspaceName(string pWorkspaceName);

        List<string> getAllLoggedOffAccountStringsByWorkspace(Workspace pWorkspace);

        List<System.Guid> getAllLoggedOffAccountIDsByWorkspace(System.Guid pWorkspaceId);

        /// <summary>Added from its caller (DashboardAccounts): the known accounts of these IDs.</summary>
        List<Account> GetByIDs(List<System.Guid> pIDs);

        #region Implemented in interface for the first time.
        Account getLoggedOnWithHighestPermissionsForWorkspace(Workspace pWorkspace);

        Account getHighestPermissionsForWorkspace(Workspace pWorkspace, LogonStatus eLogonStatus);

        /// <summary>
        /// The path-scoped getters default pPath to an empty string, not null, and return a single
        /// Account.
        /// </summary>
        Account getLoggedOnWithFolderLinkPermissionsForWorkspace(Workspace pWorkspace, string pPath="");

        Account getLoggedOnWithWidgetPermissionsForWorkspace(Workspace pWorkspace, string pPath="");

        Account getLoggedOnWithInvitePermissionsForWorkspace(Workspace pWorkspace, string pPath="");

        Account getLoggedOnWithWriteAccessForWorkspace(Workspace pWorkspace, string pPath="");

        Account getLoggedOnWithRenamePermissionsForWorkspace(Workspace pWorkspace, string pPath="");

        /// <summary>
        /// Returns the accounts in the LoggingOn state, declared between LoggedOff and LoggedOn.
        /// </summary>
        List<Account> getLoggingOnAccounts();

        #endregion
    }
}
