/*
 * Declares what a cached workspace factory must offer. Its single-workspace finders are keyed by
 * ACL, local replica, synchronizer, name, label or path. Its list queries filter by activity,
 * initialization, sync state or account. It also has two notifier methods beside two events.
 */
using System.Collections.Generic;
using System.Xml;
using Utilities;
using Sync;

namespace BelnoZo.Business
{
    /// <summary>
    /// Workspace lookups, parsing, and label and initialization notifications.
    /// </summary>
    public interface IWorkspaceFactory : ICachedFactory<Workspace>
    {
        void onWorkspaceLabelChanged(string pOldValue, string pNewValue, string vaultName);

        void onInitializedUpdated(Workspace workspace);

        /// <summary>
        /// Both event handler delegate types are nested in WorkspaceFactory, so this interface
        /// cannot be used without that class.
        /// </summary>
        event WorkspaceFactory.WorkspaceLabelChangedEventHandler WorkspaceLabelChanged;
        event WorkspaceFactory.WorkspaceInitializedUpdatedEventHandler InitializedUpdated;

        /// <summary>
        /// createFromXml takes a workspace node, while createFromApiXml takes the server's
        /// fileservers node.
        /// </summary>
        Workspace createFromXml(XmlNode pWorkspaceXmlNode);

        Workspace createFromApiXml(XmlNode pFileserversXmlNode);

        List<Workspace> getActive();

        List<Workspace> getInActive();

        Workspace getByAcl(Acl objAcl);

        Workspace getByLocalReplica(LocalReplica objLR);

        Workspace getByName(string sName);

        Workspace getByLabel(string sLabel);

        Workspace getByPath(string sPath);

        Workspace getByFilePath(string sFilePath);

        Workspace getBySynchronizer(Synchronizer objSyncer);

        /// <summary>
        /// By name, suspended workspaces fall both in this list and in the one from
        /// getActiveOrSuspendedForAccount.
        /// </summary>
        List<Workspace> getInactiveOrSuspendedWorkspacesByAccount(Account objAccount);

        List<Workspace> getInitialized();

        /// <summary>
        /// Narrows the initialized workspaces to those in one SyncState value.
        /// </summary>
        List<Workspace> getInitializedBySyncState(SyncState pSyncStatus);

        List<Workspace> getActiveOrSuspendedForAccount(Account pAccount);

        List<Workspace> getForLoggedOnAccounts();
        #region Implemented in interface for the first time.

        void CleanUp();

        #endregion
    }
}
