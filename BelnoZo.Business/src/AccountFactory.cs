/*
 * Keeps a cache of accounts built from server XML replies and answers lookups over it.
 * createFromApiXml fills and persists an account, including unlocking its client certificate. The
 * workspace queries go through the shared ACL and permission factories: they take an ACL list,
 * resolve each AccountID with GetObject, and filter by LogonStatus. The "Active" variants use
 * getByStatusAndWorkspace, the "All" variants use getByWorkspace regardless of ACL state, and the
 * string variants return either Name or ServerUserName. Results are not de-duplicated, so an
 * account with two ACLs in one workspace appears twice.
 */
using System.Linq;
using Accounts;
using Client.StaticSettings;
using DaldeNor;
using Logging;
using Sync.Utilities.Extensions;
using Utilities;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ErrorHandling;

namespace BelnoZo.Business
{
    public class AccountFactory : CachedFactory<Account>, IAccountFactory
    {
        /// <summary>
        /// Shared instance, created on the first getInstance call and handed out to every later
        /// caller.
        /// </summary>
        private static IAccountFactory _objFactory;
        protected readonly ILog Log = LogManager.GetClassLogger(typeof(AccountFactory));

        public static IAccountFactory getInstance()
        {
            if (_objFactory == null)
            {
                _objFactory = new AccountFactory();
            }
            return _objFactory;
        }

        /// <summary>
        /// Resolved through the other factory's getInstance on each access, so this always reaches
        /// its shared instance.
        /// </summary>
        private IAclFactory AclFactory => Business.AclFactory.getInstance();

        private IPermissionFactory PermissionFactory => Business.PermissionFactory.getInstance();

        // Added: the name the presentation's account wizards (068) create an account from a reply body by.
        public Account createFromXml(XmlNode pXmlNode, string pPassword = null) => createFromApiXml(pXmlNode, pPassword);

        /// <summary>
        /// Missing AccountInfo children Email, FirstName, LastName, Name or
        /// ConfirmationExpiryDateSeconds make the InnerText access throw. When salt is null or
        /// whitespace, a freshly generated salt is stored. Fields are set before the certificate
        /// step, and that step branches on AuthMethod and SamlType. The account is persisted before
        /// it is returned.
        /// </summary>
        public Account createFromApiXml(XmlNode pXmlNode, string pPassword, string salt = null, AuthMethod authmethod = AuthMethod.Unknown, SamlType samlType = SamlType.NotSpecified)
        {
            XmlNode accInfo = pXmlNode.SelectSingleNode("AccountInfo");
            XmlNode serverInfo = pXmlNode.SelectSingleNode("ServerInfo");
            Account obj = Create();
            if (string.IsNullOrWhiteSpace(salt))
            {
                obj.PwdSalt = Crypter.generateSalt();
            }
            else
            {
                obj.PwdSalt = salt;
            }

            var twoFactorSecretNode = accInfo.SelectSingleNode("TwoFactorSecret");
            if (twoFactorSecretNode != null)
            {
                obj.TwoFactorSecret = twoFactorSecretNode.InnerText;
            }

            obj.AuthMethod = authmethod;
            obj.SamlType = samlType;
            obj.Email = accInfo.SelectSingleNode("Email").InnerText;
            // Stored as "First Last" with one space, which is the form getByName later matches
            // exactly.
            obj.Name = accInfo.SelectSingleNode("FirstName").InnerText + " " + accInfo.SelectSingleNode("LastName").InnerText;
            obj.ServerUserName = accInfo.SelectSingleNode("Name").InnerText;
            var passExpDstmp = accInfo.SelectSingleNode("PasswordExpiryDstamp");
            if (passExpDstmp != null && !String.IsNullOrWhiteSpace(passExpDstmp.InnerText))
            {
                // Must be digits that fit a long, or Convert.ToInt64 throws and the whole build
                // fails.
                obj.PasswordExpiryDstamp = Convert.ToInt64(passExpDstmp.InnerText);
            }

            // A Confirmed value that bool.Parse rejects is swallowed, so Confirmed keeps its
            // default and the build continues.
            try
            {
                XmlNode confirmed = accInfo.SelectSingleNode("Confirmed");
                if (confirmed != null)
                    obj.Confirmed = bool.Parse(confirmed.InnerText);
            }
            catch
            {
            }
            // An empty node leaves ConfirmationExpiryDate unset. Otherwise the text is read as
            // Unix seconds, for example "0" maps to the epoch start.
            if (!string.IsNullOrEmpty(accInfo.SelectSingleNode("ConfirmationExpiryDateSeconds").InnerText))
                obj.ConfirmationExpiryDate = UnixTimeStamp.UnixTimeToDateTime(Convert.ToDouble(accInfo.SelectSingleNode("ConfirmationExpiryDateSeconds").InnerText));
            XmlNode isTrialNode = accInfo.SelectSingleNode("IsTrial");
            if (isTrialNode != null)
            {
                string isTrial = isTrialNode.InnerText;
                string expiryDate = accInfo.SelectSingleNode("TrialExpiryDateSeconds").InnerText;
                // Trial is set from the reply only when both texts are non-empty. Any gap falls
                // through to the non-trial defaults with an expiry of now.
                if (!string.IsNullOrEmpty(isTrial) && !string.IsNullOrEmpty(expiryDate))
                {
                    obj.Trial = bool.Parse(isTrial);
                    obj.TrialExpiryDate = UnixTimeStamp.UnixTimeToDateTime(Convert.ToDouble(expiryDate));
                }
                else
                {
                    obj.Trial = false;
                    obj.TrialExpiryDate = DateTime.Now;
                }
            }
            else
            {
                obj.Trial = false;
                obj.TrialExpiryDate = DateTime.Now;
            }
            //if only there is Server Info !
            if (serverInfo != null)
            {
                try
                {
                    // Password is only stored when ServerInfo is present, and the non-SAML path
                    // needs it to derive the certificate password.
                    obj.Password = pPassword;
                    // SAML replies carry the certificate under SSLTunnelCert and other replies
                    // under SSLTunnelCertHash. Either way the text is treated as base64 PKCS data.
                    obj.ClientCertificate = serverInfo.SelectSingleNode(obj.AuthMethod == AuthMethod.SAMLAuthentication ? "SSLTunnelCert" : "SSLTunnelCertHash").InnerText;
                    // The PFX password is Account.createSecureHash for SAML, with its flag true
                    // only for Azure SAML, and otherwise the ShortMD5 of the plain password. The
                    // whole account object is passed, so everything set above is already in place.
                    obj.Certificate = new X509Certificate2(Convert.FromBase64String(obj.ClientCertificate), obj.AuthMethod == AuthMethod.SAMLAuthentication  ? Account.createSecureHash(obj, obj.AuthMethod == AuthMethod.SAMLAuthentication && obj.SamlType == SamlType.Azure) : Crypter.ShortMD5(obj.Password));
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    // Certificate failures are reported but not rethrown. The account is still
                    // versioned, persisted and returned, with Certificate left unset.
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.CryptoBadCertificate, "CryptographicException occurred while trying to open the Client certificate at logon!", ex);
                }
                catch (Exception e)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.CryptoBadCertificate, "Exception occurred while trying to open the Client certificate at logon!", e);
                }
            }
            obj.Version = Settings.ClientVersion;
            // Stores the account through the shared instance rather than this one.
            AccountFactory.getInstance().Update(obj);
            return obj;
        }

        /// <summary>
        /// Linear scan of the cache with an exact, case-sensitive match. The first match wins, and
        /// null means none was found.
        /// </summary>
        public Account getByServerUserName(string pServerUserName)
        {
            foreach (Account objAcc in CachedObjects)
            {
                if (objAcc.ServerUserName.Equals(pServerUserName))
                {
                    return objAcc;
                }
            }
            return null;
        }

        public List<string> GetLoggedOnAccountEmails()
        {
            List<string> loggedOnAccountEmails = new List<string>();
            foreach (var account in CachedObjects)
            {
                if (account.LogonStatus == LogonStatus.LoggedOn)
                {
                    loggedOnAccountEmails.Add(account.Email);
                }
            }

            return loggedOnAccountEmails;
        }

        public Account getByEmail(string pEmail)
        {
            if (!string.IsNullOrEmpty(pEmail))
            {
                foreach (Account objAcc in CachedObjects)
                {
                    if (objAcc.Email.ToLower().Equals(pEmail.ToLower()))
                    {
                        return objAcc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive comparison against the combined "First Last" name.
        /// </summary>
        public Account getByName(string pName)
        {
            foreach (Account objAcc in CachedObjects)
            {
                if (objAcc.Name.Equals(pName))
                {
                    return objAcc;
                }
            }
            return null;
        }

        public List<Account> getLoggedOnAccounts()
        {
            List<Account> list = new List<Account>();
            foreach (Account account in CachedObjects)
            {
                if (account.LogonStatus == LogonStatus.LoggedOn)
                {
                    list.Add(account);
                }
            }
            return list;
        }

        /// <summary>
        /// Only Active ACLs are considered. getAllLoggedOnAccountsByWorkspace below is the same
        /// filter over ACLs in any state.
        /// </summary>
        public List<Account> getLoggedOnAccountsByWorkspace(Workspace pWorkspace)
        {
            var returnList = new List<Account>();
            var acls = this.AclFactory.getByStatusAndWorkspace(AclState.Active, pWorkspace);
            foreach (Acl acl in acls)
            {
                if (acl != null)
                {
                    Account acc = GetObject(acl.AccountID);
                    if (acc != null)
                    {
                        if (acc.LogonStatus == LogonStatus.LoggedOn)
                        {
                            returnList.Add(acc);
                        }
                    }
                }
            }
            return returnList;
        }

        public List<Account> getAllLoggedOnAccountsByWorkspace(Workspace pWorkspace)
        {
            var returnList = new List<Account>();
            var acls = this.AclFactory.getByWorkspace(pWorkspace);
            foreach (Acl acl in acls)
            {
                if (acl != null)
                {
                    Account acc = GetObject(acl.AccountID);
                    if (acc != null)
                    {
                        if (acc.LogonStatus == LogonStatus.LoggedOn)
                        {
                            returnList.Add(acc);
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Returns display names. The WorkspaceName overload returns ServerUserName instead.
        /// </summary>
        public List<string> getAllLoggedOnAccountStringsByWorkspace(Guid pWorkspaceId)
        {
            List<string> lAccountStrings = new List<string>();
            List<Acl> lAcls = this.AclFactory.getByWorkspace(pWorkspaceId);
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOn)
                        {
                            lAccountStrings.Add(objAcc.Name);
                        }
                    }
                }
            }

            return lAccountStrings;
        }

        public List<Guid> getAllLoggedOnAccountIDsByWorkspace(Guid pWorkspaceId)
        {
            List<Guid> lAccountIDs = new List<Guid>();
            List<Acl> lAcls = this.AclFactory.getByWorkspace(pWorkspaceId);
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOn)
                        {
                            lAccountIDs.Add(objAcc.ID);
                        }
                    }
                }
            }

            return lAccountIDs;
        }

        public List<string> getAllLoggedOnAccountStringsByWorkspaceName(string pWorkspaceName)
        {
            List<string> lAccountStrings = new List<string>();
            // The logon filter is done inside AclFactory. If the name matches no workspace, the
            // null workspace yields an empty ACL list and so an empty result.
            List<Acl> lAcls = this.AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Active, WorkspaceFactory.getInstance().getByName(pWorkspaceName));
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        lAccountStrings.Add(objAcc.ServerUserName);
                    }
                }
            }
            return lAccountStrings;
        }

        public List<string> getAllLoggedOnAccountStringsByWorkspace(Workspace pWorkspace)
        {
            List<string> lAccountStrings = new List<string>();
            List<Acl> lAcls = this.AclFactory.getByWorkspace(pWorkspace);
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOn)
                        {
                            lAccountStrings.Add(objAcc.Name);
                        }
                    }
                }
            }
            return lAccountStrings;
        }

        public List<Account> getLoggedOffAccountsByWorkspace(Workspace pWorkspace)
        {
            var returnList = new List<Account>();
            var acls = this.AclFactory.getByStatusAndWorkspace(AclState.Active, pWorkspace);
            foreach (Acl acl in acls)
            {
                if (acl != null)
                {
                    Account acc = GetObject(acl.AccountID);
                    if (acc != null)
                    {
                        if (acc.LogonStatus == LogonStatus.LoggedOff)
                        {
                            returnList.Add(acc);
                        }
                    }
                }
            }
            return returnList;
        }

        public List<Account> getAllLoggedOffAccountsByWorkspace(Workspace pWorkspace)
        {
            var returnList = new List<Account>();
            var acls = this.AclFactory.getByWorkspace(pWorkspace);
            foreach (Acl acl in acls)
            {
                if (acl != null)
                {
                    Account acc = GetObject(acl.AccountID);
                    if (acc != null)
                    {
                        if (acc.LogonStatus == LogonStatus.LoggedOff)
                        {
                            returnList.Add(acc);
                        }
                    }
                }
            }
            return returnList;
        }

        public List<string> getAllLoggedOffAccountStringsByWorkspace(Guid pWorkspaceId)
        {
            List<string> lAccountStrings = new List<string>();
            List<Acl> lAcls = this.AclFactory.getByWorkspace(pWorkspaceId);
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOff)
                        {
                            lAccountStrings.Add(objAcc.Name);
                        }
                    }
                }
            }

            return lAccountStrings;
        }


        /// <summary>
        /// Keeps the order of pIDs and silently drops IDs with no cached account.
        /// </summary>
        public List<Account> GetByIDs(List<Guid> pIDs) => pIDs.Select(GetObject).Where(a => a != null).ToList();

        public List<Guid> getAllLoggedOffAccountIDsByWorkspace(Guid pWorkspaceId)
        {
            List<Guid> lAccountIDs = new List<Guid>();
            List<Acl> lAcls = this.AclFactory.getByWorkspace(pWorkspaceId);
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOff)
                        {
                            lAccountIDs.Add(objAcc.ID);
                        }
                    }
                }
            }

            return lAccountIDs;
        }

        public List<string> getAllLoggedOffAccountStringsByWorkspaceName(string pWorkspaceName)
        {
            List<string> lAccountStrings = new List<string>();
            // This AclFactory call keeps every account that is not LoggedOn, so LoggingOn accounts
            // are included here, unlike the LoggedOff-only filters in the other variants.
            List<Acl> lAcls = this.AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.Active, WorkspaceFactory.getInstance().getByName(pWorkspaceName));
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        lAccountStrings.Add(objAcc.ServerUserName);
                    }
                }
            }
            return lAccountStrings;
        }

        public List<string> getAllLoggedOffAccountStringsByWorkspace(Workspace pWorkspace)
        {
            List<string> lAccountStrings = new List<string>();
            List<Acl> lAcls = this.AclFactory.getByWorkspace(pWorkspace);
            foreach (Acl objAcl in lAcls)
            {
                if (objAcl != null)
                {
                    Account objAcc = GetObject(objAcl.AccountID);
                    if (objAcc != null)
                    {
                        if (objAcc.LogonStatus == LogonStatus.LoggedOff)
                        {
                            lAccountStrings.Add(objAcc.Name);
                        }
                    }
                }
            }
            return lAccountStrings;
        }

        public List<Account> getLoggedOffAccounts()
        {
            List<Account> list = new List<Account>();
            foreach (Account account in CachedObjects)
            {
                if (account.LogonStatus == LogonStatus.LoggedOff)
                {
                    list.Add(account);
                }
            }
            return list;
        }

        public List<Account> getLoggingOnAccounts()
        {
            List<Account> list = new List<Account>();
            foreach (Account account in CachedObjects)
            {
                if (account.LogonStatus == LogonStatus.LoggingOn)
                {
                    list.Add(account);
                }
            }
            return list;
        }

        public Account getLoggedOnWithHighestPermissionsForWorkspace(Workspace pWorkspace)
        {
            return getHighestPermissionsForWorkspace(pWorkspace, LogonStatus.LoggedOn);
        }

        /// <summary>
        /// Searches in three tiers: ReadWrite permissions, then ReadOnly permissions, then every
        /// ACL of the workspace. Within a tier the first account in list order whose status matches
        /// wins, and null comes back if no tier matches. With AnyLogonStatus the status test is
        /// skipped, so the first entry of the first non-empty tier is used.
        /// </summary>
        public Account getHighestPermissionsForWorkspace(Workspace pWorkspace, LogonStatus pLogonStatus)
        {
            List<Permission> objPermissions;
            Account objAccount;

            objPermissions = this.PermissionFactory.getPermissionsForWorkspaceByAccesRight(
                pWorkspace, WorkspaceAccessType.ReadWrite);
            foreach (Permission objPerm in objPermissions)
            {
                // Looks up the account by the permission's account ID.
                objAccount = GetObject(objPerm.AccountID);
                if ((objAccount != null && objAccount.LogonStatus == pLogonStatus)
                    || pLogonStatus == LogonStatus.AnyLogonStatus)
                {
                    return objAccount;
                }
            }

            objPermissions = this.PermissionFactory.getPermissionsForWorkspaceByAccesRight(
                pWorkspace, WorkspaceAccessType.ReadOnly);
            foreach (Permission objPerm in objPermissions)
            {
                objAccount = GetObject(objPerm.AccountID);
                if ((objAccount != null && objAccount.LogonStatus == pLogonStatus)
                    || pLogonStatus == LogonStatus.AnyLogonStatus)
                {
                    return objAccount;
                }
            }

            List<Acl> objAcls = this.AclFactory.getByWorkspace(pWorkspace);
            foreach (Acl objAcl in objAcls)
            {
                objAccount = GetObject(objAcl.AccountID);
                if ((objAccount != null && objAccount.LogonStatus == pLogonStatus)
                    || pLogonStatus == LogonStatus.AnyLogonStatus)
                {
                    return objAccount;
                }
            }

            return null;
        }

        public Account getLoggedOnWithFolderLinkPermissionsForWorkspace(Workspace pWorkspace, string pPath= "")
        {
            return this.getLoggedOnWithSpecificPermission(pWorkspace, objPermission => objPermission.AllowFolderLink, pPath);
        }

        public Account getLoggedOnWithWidgetPermissionsForWorkspace(Workspace pWorkspace, string pPath = "")
        {
            return this.getLoggedOnWithSpecificPermission(pWorkspace, objPermission => objPermission.AllowWidget, pPath);
        }

        public Account getLoggedOnWithInvitePermissionsForWorkspace(Workspace pWorkspace, string pPath = "")
        {
            return this.getLoggedOnWithSpecificPermission(pWorkspace, objPermission => objPermission.AllowInvite, pPath);
        }

        public Account getLoggedOnWithWriteAccessForWorkspace(Workspace pWorkspace, string pPath = "")
        {
            return this.getLoggedOnWithSpecificPermission(pWorkspace, objPermission => objPermission.AccessType == WorkspaceAccessType.ReadWrite, pPath);
        }

        public Account getLoggedOnWithRenamePermissionsForWorkspace(Workspace pWorkspace, string pPath = "")
        {
            return this.getLoggedOnWithSpecificPermission(pWorkspace, objPermission => objPermission.Status == "Admin", pPath);
        }

        /// <summary>
        /// Walks Active ACLs for the workspace and skips accounts that are missing or not LoggedOn.
        /// For each remaining account it fetches that account's permission for the workspace and
        /// path, and returns the first account whose permission passes the predicate. The rename
        /// check passes only when Status equals "Admin" exactly.
        /// </summary>
        private Account getLoggedOnWithSpecificPermission(Workspace pWorkspace, Func<Permission, bool> permissionPredicate, string path = "")
        {
            List<Acl> objAcls = this.AclFactory.getByStatusAndWorkspace(AclState.Active, pWorkspace);
            foreach (Acl objAcl in objAcls)
            {
                Account objAccount = GetObject(objAcl.AccountID);
                if (objAccount != null 
                && objAccount.LogonStatus == LogonStatus.LoggedOn)
                {
                    Permission objPermission = this.PermissionFactory.getPermissionForAccountAndWorkspace(objAccount, pWorkspace, path);
                    if (objPermission != null && permissionPredicate(objPermission))
                    {
                        return objAccount;
                    }
                }
            }

            return null;
        }

    }
}
