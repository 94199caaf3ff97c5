/*
 * Moves the rows of an old single database, opened as "main", into two attached databases named
 * "roaming" and "local", all inside one SQLite transaction. Every table is read into lists of
 * string dictionaries with lowercase keys, and each row carries a "newrow" flag that is True for
 * old rows and False for rows already present. Old rows that match an existing roaming row on
 * chosen unique columns take over its id, and foreign keys in dependent old tables are rewritten
 * first, so Account and Workspace must run before Acl, Contact, User, UserIgnore and LocalReplica.
 * fillData then splits old rows into roaming and local column sets, and insertInto writes only the
 * flagged rows before the commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using BelnoZo.Business;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Upgrade
{
    /// <summary>
    /// Stateless helper class; every member is static, and data is passed between steps only
    /// through the lists built inside migrateToRoamingProfiles.
    /// </summary>
    public static class Migration
    {
        /// <summary>
        /// Logger shared by all the static methods; it records progress and failures, and at debug
        /// level the SQL text and the connection string.
        /// </summary>
        private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Migration));

        /// <summary>
        /// Returns true whenever it returns at all. Any failure rolls the transaction back, is
        /// reported through logError and is rethrown, so callers see an exception rather than
        /// false.
        /// </summary>
        public static bool migrateToRoamingProfiles(string pDbLocation)
        {
            using (SQLiteConnection connection = getNewConnection(pDbLocation))
            {
                // The transaction is begun only after getNewConnection has run its ATTACH
                // statements, because SQLite refuses to attach a database while a transaction is
                // open.
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    Log.Info("Start migration to roaming profiles");
                    try
                    {
                        // Each table gets up to three lists: "old" rows from main (newrow True),
                        // "roaming" rows and "local" rows already present (newrow False). Missing
                        // triples just mean that table exists on only one side.
                        List<Dictionary<string, string>> oldAccounts = null;
                        List<Dictionary<string, string>> roamingAccounts = null;
                        List<Dictionary<string, string>> localAccounts = null;
                        List<Dictionary<string, string>> oldAcls = null;
                        List<Dictionary<string, string>> roamingAcls = null;
                        List<Dictionary<string, string>> localAcls = null;
                        List<Dictionary<string, string>> oldContacts = null;
                        List<Dictionary<string, string>> roamingContacts = null;
                        List<Dictionary<string, string>> oldLocalReplicas = null;
                        List<Dictionary<string, string>> roamingLocalReplicas = null;
                        List<Dictionary<string, string>> localLocalReplicas = null;
                        List<Dictionary<string, string>> oldNotifications = null;
                        List<Dictionary<string, string>> roamingNotifications = null;
                        List<Dictionary<string, string>> oldSettings = null;
                        List<Dictionary<string, string>> roamingSettings = null;
                        List<Dictionary<string, string>> localSettings = null;
                        List<Dictionary<string, string>> oldSynchronizers = null;
                        List<Dictionary<string, string>> localSynchronizers = null;
                        List<Dictionary<string, string>> oldUsers = null;
                        List<Dictionary<string, string>> roamingUsers = null;
                        List<Dictionary<string, string>> oldUserIgnores = null;
                        List<Dictionary<string, string>> roamingUserIgnores = null;
                        List<Dictionary<string, string>> oldWorkspaces = null;
                        List<Dictionary<string, string>> roamingWorkspaces = null;
                        List<Dictionary<string, string>> localWorkspaces = null;
                        try
                        {
                            try
                            {
                                oldAccounts = getDataFromOldTable(connection, "Account");
                                roamingAccounts = getDataFromRoamingTable(connection, "Account");
                                localAccounts = getDataFromLocalTable(connection, "Account");
                                oldAcls = getDataFromOldTable(connection, "Acl");
                                roamingAcls = getDataFromRoamingTable(connection, "Acl");
                                localAcls = getDataFromLocalTable(connection, "Acl");
                                // User is the only read whose failure is swallowed. If main.User
                                // or roaming.User cannot be read, both lists become empty and the
                                // migration continues without users.
                                try
                                {
                                    oldUsers = getDataFromOldTable(connection, "User");
                                    roamingUsers = getDataFromRoamingTable(connection, "User");
                                }
                                catch (Exception)
                                {
                                    oldUsers = new List<Dictionary<string, string>>();
                                    roamingUsers = new List<Dictionary<string, string>>();
                                }
                                oldLocalReplicas = getDataFromOldTable(connection, "LocalReplica");
                                roamingLocalReplicas = getDataFromRoamingTable(connection, "LocalReplica");
                                localLocalReplicas = getDataFromLocalTable(connection, "LocalReplica");
                                oldWorkspaces = getDataFromOldTable(connection, "Workspace");
                                roamingWorkspaces = getDataFromRoamingTable(connection, "Workspace");
                                localWorkspaces = getDataFromLocalTable(connection, "Workspace");
                                oldSynchronizers = getDataFromOldTable(connection, "Synchronizer");
                                localSynchronizers = getDataFromLocalTable(connection, "Synchronizer");
                            }
                            catch (Exception)
                            {
                                // These empty lists are assigned and then the exception is
                                // rethrown, so a failed read still aborts the whole migration
                                // through the outer catch and the rollback.
                                oldAccounts = new List<Dictionary<string, string>>();
                                roamingAccounts = new List<Dictionary<string, string>>();
                                localAccounts = new List<Dictionary<string, string>>();
                                oldAcls = new List<Dictionary<string, string>>();
                                roamingAcls = new List<Dictionary<string, string>>();
                                localAcls = new List<Dictionary<string, string>>();
                                oldUsers = new List<Dictionary<string, string>>();
                                roamingUsers = new List<Dictionary<string, string>>();
                                oldLocalReplicas = new List<Dictionary<string, string>>();
                                roamingLocalReplicas = new List<Dictionary<string, string>>();
                                localLocalReplicas = new List<Dictionary<string, string>>();
                                oldWorkspaces = new List<Dictionary<string, string>>();
                                roamingWorkspaces = new List<Dictionary<string, string>>();
                                localWorkspaces = new List<Dictionary<string, string>>();
                                oldSynchronizers = new List<Dictionary<string, string>>();
                                localSynchronizers = new List<Dictionary<string, string>>();
                                throw;
                            }
                            try
                            {
                                oldNotifications = getDataFromOldTable(connection, "Notification");
                                roamingNotifications = getDataFromRoamingTable(connection, "Notification");
                            }
                            catch (Exception)
                            {
                                oldNotifications = new List<Dictionary<string, string>>();
                                roamingNotifications = new List<Dictionary<string, string>>();
                                throw;
                            }
                            try
                            {
                                oldSettings = getDataFromOldTable(connection, "Setting");
                                roamingSettings = getDataFromRoamingTable(connection, "Setting");
                                // Local settings live in a table with a different name,
                                // LocalSetting, in the attached local database.
                                localSettings = getDataFromLocalTable(connection, "LocalSetting");
                            }
                            catch (Exception)
                            {
                                oldSettings = new List<Dictionary<string, string>>();
                                roamingSettings = new List<Dictionary<string, string>>();
                                localSettings = new List<Dictionary<string, string>>();
                                throw;
                            }
                            try
                            {
                                oldContacts = getDataFromOldTable(connection, "Contact");
                                roamingContacts = getDataFromRoamingTable(connection, "Contact");
                            }
                            catch (Exception)
                            {
                                oldContacts = new List<Dictionary<string, string>>();
                                roamingContacts = new List<Dictionary<string, string>>();
                                throw;
                            }
                            try
                            {
                                oldUserIgnores = getDataFromOldTable(connection, "UserIgnore");
                                roamingUserIgnores = getDataFromRoamingTable(connection, "UserIgnore");
                            }
                            catch (Exception)
                            {
                                oldUserIgnores = new List<Dictionary<string, string>>();
                                roamingUserIgnores = new List<Dictionary<string, string>>();
                                throw;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the message and stack trace here and rethrows, so the outer
                            // catch then rolls back and reports the same exception.
                            Log.Error("Failed to get data from an table: ");
                            Log.Error(ex.Message);
                            Log.Info(ex.StackTrace);
                            throw;
                        }
                        Log.Info("Retrieved all data from roaming, local and old database");

                        // Account
                        List<string> accountRoamingColumns = new List<string>(new[] { "ID", "Email", "Name", "ClientCertificate", "ClientCertificateKerberos", "CryptKey", "ServerUserName", "DomainUsername", "Confirmed", "ConfirmationExpiryDStamp", "Trial", "TrialExpiryDstamp", "CreationDstamp" }.Select(s => s.ToLower()));
                        // The local side keeps its own key column, localid. For migrated rows it
                        // is seeded from the old id below, so the roaming and local halves of one
                        // record share one value.
                        List<string> accountLocalColumns = new List<string>(new[] { "LocalID", "PwdEnc", "Version", "LocalCreationDstamp" }.Select(s => s.ToLower()));
                        // Accounts are treated as the same account when serverusername matches
                        // exactly, with case-sensitive string equality.
                        List<string> accountUniqueColumns = new List<string>(new[] { "ServerUserName" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldAccount in oldAccounts)
                        {
                            // Dictionary.Add throws if the old row already has a localid or
                            // localcreationdstamp key, and the indexer throws if it lacks id or
                            // creationdstamp. Either failure aborts the migration.
                            oldAccount.Add("localid", oldAccount["id"]);
                            oldAccount.Add("localcreationdstamp", oldAccount["creationdstamp"]);
                        }
                        // The old column ssltunnelcert is renamed to clientcertificate so that it
                        // matches the roaming column list; every old account row must contain
                        // ssltunnelcert.
                        replaceColumn(oldAccounts, "ssltunnelcert", "clientcertificate");
                        foreach (Dictionary<string, string> oldAccount in oldAccounts)
                        {
                            if (roamingAccounts.Any(searchForDuplicates(accountUniqueColumns, oldAccount)))
                            {
                                Dictionary<string, string> newAccount = roamingAccounts.First(searchForDuplicates(accountUniqueColumns, oldAccount));
                                // Foreign keys in old Contact and Acl rows are moved to the
                                // roaming account id before oldAccount["id"] is overwritten below.
                                // If these calls ran later, they would search for the wrong old
                                // value.
                                replaceValue(oldContacts, "AccountID", oldAccount["id"], newAccount["id"]);
                                replaceValue(oldAcls, "AccountID", oldAccount["id"], newAccount["id"]);
                                // When the crypt keys differ, the old key is kept as a new local
                                // setting named "Migrate-" plus the server user name. One such
                                // row, each with a fresh GUID id, is added for every old ACL that
                                // now points at the roaming account.
                                if (!oldAccount["cryptkey"].Equals(newAccount["cryptkey"]))
                                {
                                    // This filter works only because the replaceValue call above
                                    // has already rewritten the accountid of these ACL rows to the
                                    // roaming id.
                                    foreach (Dictionary<string, string> acl in oldAcls.Where(dicRow => dicRow["accountid"].Equals(newAccount["id"])))
                                    {
                                        Dictionary<string, string> migrateSetting = new Dictionary<string, string>();
                                        migrateSetting["id"] = Guid.NewGuid().ToString();
                                        migrateSetting["name"] = string.Format("Migrate-{0}", newAccount["serverusername"]);
                                        migrateSetting["value"] = oldAccount["cryptkey"];
                                        migrateSetting["creationdstamp"] = UnixTimeStamp.DateTimeToUnixTime(DateTime.Now).ToString();
                                        migrateSetting["newrow"] = bool.TrueString;
                                        localSettings.Add(migrateSetting);
                                    }
                                }
                                // After the old row adopts the existing roaming id, fillData finds
                                // it already present and adds nothing. Example: old id "5" matched
                                // to roaming id "9" becomes id "9", so no duplicate roaming
                                // account is inserted.
                                oldAccount["id"] = newAccount["id"];
                                oldAccount["localid"] = newAccount["id"];
                            }
                        }
                        // Account rows are split into both halves: roaming columns go to
                        // roamingAccounts and local columns to localAccounts. Only ids not already
                        // present are appended.
                        fillData(oldAccounts, roamingAccounts, localAccounts, accountRoamingColumns, accountLocalColumns);
                        Log.Info("Processed info for account");

                        // Workspace
                        List<string> workspaceRoamingColumns = new List<string>(new[] { "ID", "AllowManualRevisions", "AutoConnect", "Email2FolderOnlyAllowTeamMembers", "Label", "Name", "LocalReplicaID", "CreationDstamp", "StorageApiUrl" }.Select(s => s.ToLower()));
                        List<string> workspaceLocalColumns = new List<string>(new[] { "LocalID", "LastUpdateDstamp", "SynchronizerID", "FullSyncStatus", "LocalCreationDstamp" }.Select(s => s.ToLower()));
                        // Workspaces are matched by exact name only.
                        List<string> workspaceUniqueColumns = new List<string>(new[] { "Name" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldWorkspace in oldWorkspaces)
                        {
                            oldWorkspace.Add("localid", oldWorkspace["id"]);
                            oldWorkspace.Add("localcreationdstamp", oldWorkspace["creationdstamp"]);
                        }
                        foreach (Dictionary<string, string> oldWorkspace in oldWorkspaces)
                        {
                            if (roamingWorkspaces.Any(searchForDuplicates(workspaceUniqueColumns, oldWorkspace)))
                            {
                                Dictionary<string, string> newWorkspace = roamingWorkspaces.First(searchForDuplicates(workspaceUniqueColumns, oldWorkspace));
                                // Old Acl, UserIgnore and User rows are repointed to the roaming
                                // workspace id before the old id is replaced at the end of this
                                // block.
                                replaceValue(oldAcls, "WorkspaceID", oldWorkspace["id"], newWorkspace["id"]);
                                replaceValue(oldUserIgnores, "WorkspaceID", oldWorkspace["id"], newWorkspace["id"]);
                                replaceValue(oldUsers, "WorkspaceID", oldWorkspace["id"], newWorkspace["id"]);
                                // The old LocalReplica row referenced by this workspace takes the
                                // roaming workspace's localreplicaid. First throws if no old
                                // replica has the referenced id. After this, fillData for
                                // LocalReplica sees the replica as existing when that id is
                                // already in roamingLocalReplicas.
                                oldLocalReplicas.First(dicRow => dicRow["id"].Equals(oldWorkspace["localreplicaid"]))["id"] = newWorkspace["localreplicaid"];
                                // If the local database already holds this workspace and it names
                                // a synchronizer, that synchronizerid is copied onto the old row
                                // and replaces the old value.
                                if (localWorkspaces.Any(dicRow => dicRow["localid"].Equals(newWorkspace["id"])))
                                {
                                    Dictionary<string, string> localWorkspace = localWorkspaces.First(dicRow => dicRow["localid"].Equals(newWorkspace["id"]));
                                    if (!string.IsNullOrWhiteSpace(localWorkspace["synchronizerid"]))
                                    {
                                        oldWorkspace["synchronizerid"] = localWorkspace["synchronizerid"];
                                    }
                                }
                                oldWorkspace["id"] = newWorkspace["id"];
                                oldWorkspace["localid"] = newWorkspace["id"];
                            }
                        }
                        fillData(oldWorkspaces, roamingWorkspaces, localWorkspaces, workspaceRoamingColumns, workspaceLocalColumns);
                        // Evaluated lazily inside RemoveAll, so it includes workspaces just
                        // appended by fillData. Old replicas that no roaming workspace references
                        // are dropped and never inserted.
                        IEnumerable<string> usedLocalReplicaIds = roamingWorkspaces.Select(dicRow => dicRow["localreplicaid"]);
                        oldLocalReplicas.RemoveAll(dicRow => !usedLocalReplicaIds.Contains(dicRow["id"]));
                        Log.Info("Processed info for workspace");

                        // ACL
                        List<string> aclRoamingColumns = new List<string>(new[] { "ID", "WorkspaceID", "AccountID", "CreationDstamp" }.Select(s => s.ToLower()));
                        List<string> aclLocalColumns = new List<string>(new[] { "LocalID", "WorkspaceKey", "Status", "LocalCreationDstamp" }.Select(s => s.ToLower()));
                        // ACL identity depends on workspaceid and accountid, which the Account and
                        // Workspace sections have already remapped. Running this section earlier
                        // would miss matches.
                        List<string> aclUniqueColumns = new List<string>(new[] { "WorkspaceID", "AccountID" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldAcl in oldAcls)
                        {
                            oldAcl.Add("localid", oldAcl["id"]);
                            oldAcl.Add("localcreationdstamp", oldAcl["creationdstamp"]);
                        }
                        foreach (Dictionary<string, string> oldAcl in oldAcls)
                        {
                            if (roamingAcls.Any(searchForDuplicates(aclUniqueColumns, oldAcl)))
                            {
                                Dictionary<string, string> newAcl = roamingAcls.First(searchForDuplicates(aclUniqueColumns, oldAcl));
                                oldAcl["id"] = newAcl["id"];
                                oldAcl["localid"] = newAcl["id"];
                            }
                        }
                        fillData(oldAcls, roamingAcls, localAcls, aclRoamingColumns, aclLocalColumns);
                        Log.Info("Processed info for ACL");

                        // LocalReplica
                        List<string> localReplicaRoamingColumns = new List<string>(new[] { "ID", "AutoSyncInterval", "FileSystemSyncDelay", "CreationDstamp" }.Select(s => s.ToLower()));
                        // LocalReplica has no uniqueness pass of its own; its ids were already
                        // aligned in the Workspace section.
                        List<string> localReplicaLocalColumns = new List<string>(new[] { "LocalID", "Type", "Version", "DataPath", "PreferredPath", "CurrentPath", "LocalCreationDstamp" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldLocalReplica in oldLocalReplicas)
                        {
                            oldLocalReplica.Add("localid", oldLocalReplica["id"]);
                            oldLocalReplica.Add("localcreationdstamp", oldLocalReplica["creationdstamp"]);
                        }
                        fillData(oldLocalReplicas, roamingLocalReplicas, localLocalReplicas, localReplicaRoamingColumns, localReplicaLocalColumns);
                        Log.Info("Processed info for LocalReplica");

                        // Notification
                        List<string> notificationRoamingColumns = new List<string>(new[] { "ID", "Name", "Path", "Type", "WorkspaceName", "AccountName", "StorageNode", "CreationDstamp" }.Select(s => s.ToLower()));
                        // A notification counts as a duplicate only when all six listed columns
                        // match; id and creationdstamp are ignored.
                        List<string> notificationUniqueColumns = new List<string>(new[] { "Name", "Path", "Type", "WorkspaceName", "AccountName", "StorageNode" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldNotification in oldNotifications)
                        {
                            if (roamingNotifications.Any(searchForDuplicates(notificationUniqueColumns, oldNotification)))
                            {
                                Dictionary<string, string> newNotification = roamingNotifications.First(searchForDuplicates(notificationUniqueColumns, oldNotification));
                                oldNotification["id"] = newNotification["id"];
                                oldNotification["localid"] = newNotification["id"];
                            }
                        }
                        // Notifications go only to roaming: both local arguments are null, and
                        // fillData skips the local half when localColumns is null.
                        fillData(oldNotifications, roamingNotifications, null, notificationRoamingColumns, null);
                        Log.Info("Processed info for Notifications");

                        // Setting
                        List<string> settingsToCopy = new List<string>() { "ConfigDir", "UpdatesDir", "GettingStartedDir", "ArchivesDir", "DataDir", "HomeDir", "LogDir", "TempDir", "SyncHelperAddinInstalled", "CheckSyncHelperFilesDelay", "AuthenticationType", "AutoHide", "HideMainMenu", "WarningOnDashboardClose", "DetectProxy", "Tracking.Campaign", "Tracking.Source", "Tracking.Term", "Tracking.Medium", "Tracking.Content", "KerberosKey", "KeepUnisonProfiles", "Running", "AllwaysFullSync", "TeamIconIcns", "Language", "SkipTour", "PollInterval", "Connector", "TrialApplicable", "ProxyAuthMethod", "ProxyType", "ProxyHost", "ProxyUsername", "ProxyPassword", "ProxyPort", "ProxyAutodection", "LocalDiskSpaceThresholdPercentage", "LocalDiskSpaceTimer" };
                        List<string> settingsForLocal = new List<string>() { "LocationID", "ComputerDescription" };
                        // Only old settings whose exact name is in settingsToCopy move to roaming.
                        // Both this query and the name projection are lazy and are evaluated when
                        // RemoveAll and AddRange run.
                        IEnumerable<Dictionary<string, string>> copiedSettings = oldSettings.Where(dicSettingRow => settingsToCopy.Contains(dicSettingRow["name"]));
                        IEnumerable<string> oldSettingNames = copiedSettings.Select(dicSettingRow => dicSettingRow["name"]);
                        // Old values win: roaming rows with the same names are dropped from the
                        // list and the old rows, flagged True, are added instead. Removing rows
                        // from a list only changes what insertInto writes; it deletes nothing in
                        // the database.
                        roamingSettings.RemoveAll(dicRow => oldSettingNames.Contains(dicRow["name"]));
                        roamingSettings.AddRange(copiedSettings);
                        // Existing local LocationID and ComputerDescription rows are likewise
                        // dropped from the list, so that the old values re-added below are the
                        // ones written.
                        localSettings.RemoveAll(dicRow => settingsForLocal.Contains(dicRow["name"]));
                        string legacySettingsKey = "<LEGACY_SETTINGS_KEY>";
                        foreach (Dictionary<string, string> localSetting in oldSettings.Where(dicRow => settingsForLocal.Contains(dicRow["name"])))
                        {
                            // Each old local value is decrypted with the legacy key and
                            // re-encrypted with Crypter.encryptWithOSCredential. The dictionary is
                            // changed in place, so the old setting row now holds the new
                            // ciphertext.
                            localSetting["value"] = Crypter.encryptWithOSCredential(Crypter.decrypt(localSetting["value"], legacySettingsKey));
                            localSettings.Add(localSetting);
                        }
                        Log.Info("Processed info for Settings");

                        // Synchronizer
                        List<string> synchronizerLocalColumns = new List<string>(new[] { "ID", "WorkspaceArchiveDir", "LocalRootAlias", "CreationDstamp" }.Select(s => s.ToLower()));
                        fillData(oldSynchronizers, null, localSynchronizers, null, synchronizerLocalColumns);
                        Log.Info("Processed info for synchronizer");

                        // User
                        List<string> userRoamingColumns = new List<string>(new[] { "ID", "AccountName", "WorkspaceID", "Email", "Name", "Status", "AllowWidget", "AllowFolderLink", "AllowInvite", "AllowEmail2Folder", "AllowTransferOwner", "AllowChangeSettings", "AccessType", "CreationDstamp" }.Select(s => s.ToLower()));
                        // User identity is workspaceid plus email, with workspaceid already
                        // remapped in the Workspace section.
                        List<string> userUniqueColumns = new List<string>(new[] { "WorkspaceID", "Email" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldUser in oldUsers)
                        {
                            if (roamingUsers.Any(searchForDuplicates(userUniqueColumns, oldUser)))
                            {
                                Dictionary<string, string> newUser = roamingUsers.First(searchForDuplicates(userUniqueColumns, oldUser));
                                oldUser["id"] = newUser["id"];
                            }
                        }
                        fillData(oldUsers, roamingUsers, null, userRoamingColumns, null);
                        Log.Info("Processed info for user");

                        // UserIgnore
                        List<string> userIgnoreRoamingColumns = new List<string>(new[] { "ID", "WorkspaceID", "Active", "Pattern", "Type", "UnisonType", "CreationDstamp" }.Select(s => s.ToLower()));
                        // UserIgnore matching does not include workspaceid. An old rule matches a
                        // roaming rule with the same unisontype, active, pattern and type,
                        // whichever workspace either belongs to.
                        List<string> userIgnoreUniqueColumns = new List<string>(new[] { "UnisonType", "Active", "Pattern", "Type" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldUserIgnore in oldUserIgnores)
                        {
                            if (roamingUserIgnores.Any(searchForDuplicates(userIgnoreUniqueColumns, oldUserIgnore)))
                            {
                                Dictionary<string, string> newUserIgnore = roamingUserIgnores.First(searchForDuplicates(userIgnoreUniqueColumns, oldUserIgnore));
                                oldUserIgnore["id"] = newUserIgnore["id"];
                            }
                        }
                        fillData(oldUserIgnores, roamingUserIgnores, null, userIgnoreRoamingColumns, null);
                        Log.Info("Processed info for userignore");

                        // Contact
                        List<string> contactRoamingColumns = new List<string>(new[] { "ID", "Name", "Email", "AccountID", "CreationDstamp" }.Select(s => s.ToLower()));
                        // Contact identity is email plus accountid, with accountid already
                        // remapped in the Account section.
                        List<string> contactUniqueColumns = new List<string>(new[] { "Email", "AccountID" }.Select(s => s.ToLower()));
                        foreach (Dictionary<string, string> oldContact in oldContacts)
                        {
                            if (roamingContacts.Any(searchForDuplicates(contactUniqueColumns, oldContact)))
                            {
                                Dictionary<string, string> newContact = roamingContacts.First(searchForDuplicates(contactUniqueColumns, oldContact));
                                oldContact["id"] = newContact["id"];
                            }
                        }
                        fillData(oldContacts, roamingContacts, null, contactRoamingColumns, null);
                        Log.Info("Processed info for contact");

                        // Each call writes only rows whose newrow is True, so rows that were
                        // already present are left untouched.
                        insertInto(connection, "roaming", "Account", roamingAccounts, false);
                        insertInto(connection, "local", "Account", localAccounts, false);
                        insertInto(connection, "roaming", "Acl", roamingAcls, false);
                        insertInto(connection, "local", "Acl", localAcls, false);
                        insertInto(connection, "roaming", "Contact", roamingContacts, false);
                        insertInto(connection, "roaming", "LocalReplica", roamingLocalReplicas, false);
                        insertInto(connection, "local", "LocalReplica", localLocalReplicas, false);
                        insertInto(connection, "roaming", "Notification", roamingNotifications, false);
                        // Both settings tables use INSERT OR REPLACE, so an added row whose key
                        // already exists overwrites that row instead of failing.
                        insertInto(connection, "roaming", "Setting", roamingSettings, true);
                        insertInto(connection, "local", "LocalSetting", localSettings, true);
                        insertInto(connection, "local", "Synchronizer", localSynchronizers, false);
                        insertInto(connection, "roaming", "User", roamingUsers, false);
                        insertInto(connection, "roaming", "UserIgnore", roamingUserIgnores, false);
                        insertInto(connection, "roaming", "Workspace", roamingWorkspaces, false);
                        insertInto(connection, "local", "Workspace", localWorkspaces, false);
                        // All reads and inserts share the one transaction, so nothing reaches the
                        // databases unless every step above succeeded.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback runs before reporting, which matches the "rolled back" message
                        // in logError.
                        transaction.Rollback();
                        logError(ex);
                        throw;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For each old row, a projection is appended to roamingTable when no roaming row has the
        /// same id, and to localTable when no local row matches on id or localid. A projection
        /// keeps only the keys listed in the column list plus "newrow", so it carries the old row's
        /// True flag. A null column list skips that side.
        /// </summary>
        private static void fillData(List<Dictionary<string, string>> originalTable, List<Dictionary<string, string>> roamingTable = null, List<Dictionary<string, string>> localTable = null, List<string> roamingColumns = null, List<string> localColumns = null)
        {
            foreach (Dictionary<string, string> originalDataRow in originalTable)
            {
                if (roamingColumns != null && !roamingTable.Any(dicRowNew => dicRowNew["id"].Equals(originalDataRow["id"])))
                {
                    // The list passed in is changed, so "newrow" is added to the caller's column
                    // list. Without it, the projected row would lack the flag insertInto filters
                    // on, and indexing it there would throw.
                    roamingColumns.Add("newrow");
                    // Example: an old account {id "5", email, localid "5", newrow "True", …} with
                    // no roaming id "5" becomes a roaming row holding only the roaming columns
                    // that it actually has, plus newrow "True".
                    roamingTable.Add(originalDataRow.Where(dataPair => roamingColumns.Contains(dataPair.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
                }
                // The ContainsKey checks let this handle both local tables keyed by localid and
                // tables such as Synchronizer keyed by id.
                if (localColumns != null && !localTable.Any(dicRowNew => (dicRowNew.ContainsKey("id") && dicRowNew["id"].Equals(originalDataRow["id"])) || (dicRowNew.ContainsKey("localid") && dicRowNew["localid"].Equals(originalDataRow["localid"]))))
                {
                    localColumns.Add("newrow");
                    localTable.Add(originalDataRow.Where(dataPair => localColumns.Contains(dataPair.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
                }
            }
        }

        /// <summary>
        /// Returns a predicate that is true when every listed column holds an equal string in both
        /// rows; an empty list therefore matches every row. The comparison is ordinal and
        /// case-sensitive, so email "A@b" does not match "a@b". A row missing a listed column
        /// throws KeyNotFoundException.
        /// </summary>
        private static Func<Dictionary<string, string>, bool> searchForDuplicates(List<string> uniqueColumns, Dictionary<string, string> dataRow)
        {
            return dicRow =>
            {
                bool isDuplicate = true;
                foreach (string column in uniqueColumns)
                {
                    isDuplicate &= dicRow[column].Equals(dataRow[column]);
                }
                return isDuplicate;
            };
        }

        /// <summary>
        /// Reads local.tableName and flags every row False, so insertInto treats these rows as
        /// existing unless fillData appends new ones.
        /// </summary>
        private static List<Dictionary<string, string>> getDataFromLocalTable(SQLiteConnection connection, string tableName)
        {
            List<Dictionary<string, string>> rows = getDataFromTable(connection, tableName, "local");
            foreach (Dictionary<string, string> row in rows)
            {
                row["newrow"] = bool.FalseString;
            }
            return rows;
        }

        private static List<Dictionary<string, string>> getDataFromRoamingTable(SQLiteConnection connection, string tableName)
        {
            List<Dictionary<string, string>> rows = getDataFromTable(connection, tableName, "roaming");
            foreach (Dictionary<string, string> row in rows)
            {
                row["newrow"] = bool.FalseString;
            }
            return rows;
        }

        /// <summary>
        /// Reads the old table from the main database, the file opened by getNewConnection, and
        /// flags every row True as a candidate for insertion.
        /// </summary>
        private static List<Dictionary<string, string>> getDataFromOldTable(SQLiteConnection connection, string tableName)
        {
            List<Dictionary<string, string>> rows = getDataFromTable(connection, tableName, "main");
            foreach (Dictionary<string, string> row in rows)
            {
                row["newrow"] = bool.TrueString;
            }
            return rows;
        }

        /// <summary>
        /// Loads the whole table through a DataTable and turns each row into a dictionary keyed by
        /// the lowercased column name. Every value passes through ToString, so database NULL
        /// becomes an empty string. Example: a column "ServerUserName" holding NULL becomes
        /// row["serverusername"] = "".
        /// </summary>
        private static List<Dictionary<string, string>> getDataFromTable(SQLiteConnection connection, string tableName, string databaseName)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            // The database and table names are formatted into the SQL text because identifiers
            // cannot be bound as parameters. Every caller here passes fixed names.
            using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM {0}.{1}", databaseName, tableName), connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            using (DataTable table = new DataTable())
            {
                table.Load(reader);
                foreach (DataRow dataRow in table.Rows)
                {
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    foreach (DataColumn column in table.Columns)
                    {
                        row[column.ColumnName.ToLower()] = dataRow[column].ToString();
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Opens the old database as "main" and attaches the local and roaming files from Settings
        /// under those aliases, which every query in this class uses. The caller owns and disposes
        /// the returned open connection.
        /// </summary>
        private static SQLiteConnection getNewConnection(string sDatabaseLocation)
        {
            SQLiteConnection connection = new SQLiteConnection(getConnectionString(sDatabaseLocation));
            connection.Open();
            using (SQLiteCommand attachLocal = new SQLiteCommand("ATTACH @location AS local", connection))
            {
                attachLocal.Parameters.Add(new SQLiteParameter("@location", Settings.LocalDatabasePath));
                using (SQLiteCommand attachRoaming = new SQLiteCommand("ATTACH @location AS roaming", connection))
                {
                    attachRoaming.Parameters.Add(new SQLiteParameter("@location", Settings.RoamingDatabasePath));
                    // Both attach commands are created first, and then local is attached before
                    // roaming. If either fails, the exception leaves this method before it returns
                    // a connection.
                    attachLocal.ExecuteNonQuery();
                    attachRoaming.ExecuteNonQuery();
                }
            }
            return connection;
        }

        /// <summary>
        /// The column list comes from the first row's keys, even when that row is an existing one,
        /// so every new row must contain each of those keys or the lookup throws. One INSERT is run
        /// per new row, with all values bound as string parameters.
        /// </summary>
        private static void insertInto(SQLiteConnection connection, string sDatabase, string sTable, List<Dictionary<string, string>> tableData, bool replace = false)
        {
            // This check also makes tableData[0] below safe, because an empty list always takes
            // this return.
            if (!tableData.Any(dicRow => dicRow["newrow"].Equals(bool.TrueString)))
            {
                Log.InfoFormat("No (new) data for {0}.{1}", sDatabase, sTable);
                return;
            }
            Log.InfoFormat("Insert data into {0}.{1}", sDatabase, sTable);
            List<string> lstColumns = new List<string>(tableData[0].Keys.Select(str => str.ToLower()));
            lstColumns.Remove("newrow");
            IEnumerable<IEnumerable<SQLiteParameter>> rowParameters = tableData
                .Where(dicRow => dicRow["newrow"].Equals(bool.TrueString))
                .Select(tableRow => lstColumns.Select(column => new SQLiteParameter(string.Format("@{0}", column), tableRow[column])));
            StringBuilder query = new StringBuilder();
            // Example for settings with columns id, name, value: "INSERT OR REPLACE INTO
            // roaming.Setting(id, name, value)VALUES (@id, @name, @value)".
            query.AppendFormat("INSERT{2} INTO {0}.{1}", sDatabase, sTable, replace ? " OR REPLACE" : "");
            query.AppendFormat("({0})", string.Join(", ", lstColumns));
            query.AppendFormat("VALUES ({0})", string.Join(", ", lstColumns.Select(column => string.Format("@{0}", column))));
            foreach (IEnumerable<SQLiteParameter> parameters in rowParameters)
            {
                string queryText = query.ToString();
                Log.DebugFormat("Query for {0}.{1}: {2}", sDatabase, sTable, queryText);
                using (SQLiteCommand command = new SQLiteCommand(queryText, connection))
                {
                    command.Parameters.AddRange(parameters.ToArray());
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Renames a key in every row by adding the new key and then removing the old one. It
        /// throws if a row lacks the old key or already has the new one.
        /// </summary>
        private static void replaceColumn(List<Dictionary<string, string>> tableData, string sOldName, string sNewName)
        {
            sOldName = sOldName.ToLower();
            sNewName = sNewName.ToLower();
            foreach (Dictionary<string, string> row in tableData)
            {
                string value = row[sOldName];
                row.Add(sNewName, value);
                row.Remove(sOldName);
            }
        }

        /// <summary>
        /// Every row whose column equals sOldData exactly gets sNewData; with no match, nothing
        /// changes. The column name is lowercased to match the keys from getDataFromTable, and a
        /// row without that column throws.
        /// </summary>
        private static void replaceValue(List<Dictionary<string, string>> tableData, string sColumn, string sOldData, string sNewData)
        {
            sColumn = sColumn.ToLower();
            tableData.Where(dicRow => dicRow[sColumn].Equals(sOldData)).ToList().ForEach(dicRow => dicRow[sColumn] = sNewData);
        }

        private static string getConnectionString(string sDatabaseLocation)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            // Persist journal mode keeps the rollback journal file after each transaction and
            // clears its header instead of deleting the file.
            builder.JournalMode = SQLiteJournalModeEnum.Persist;
            builder.DataSource = sDatabaseLocation;
            Log.DebugFormat("Connectionstring = {0}", builder.ConnectionString);
            return builder.ConnectionString;
        }

        /// <summary>
        /// Sends the exception to the error reporter under the migration-failed code; it is called
        /// only after the rollback has run.
        /// </summary>
        private static void logError(Exception ex)
        {
            ErrorReporter.report(LogCode.ClientSqlMigrationFailed, "Client SQL migration (partly) failed. Transaction rolled back.", ex);
        }
    }
}
