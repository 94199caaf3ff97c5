/*
 * Rebuilds the list of available workspaces from the server and marks which of them are
 * folder-sync vaults imported on this machine. RetrieveAllRemoteWorkspaces gathers fileservers
 * with each local account's token and turns them into builders through the base controller. It
 * flags the builders whose name matches an imported folder-sync workspace, then hands them back to
 * the base. GetImportedFolderSyncVaults joins the local database's active ACLs with roaming ACLs
 * and workspaces, keeping those whose local replica is a folder-sync replica.
 */
using ClientAPI.Response.Object;
using ClientAPI.Workspace;
using DB.Client;
using DB.Repository;
using System.Collections.Generic;
using System.Linq;
using WSInfo = Workspace.Info;


namespace Client.Workspace.Info
{
    using System;
    using Accounts;
    using DB.Client.Entity.Local;
    using DB.Client.Workspace.UnitOfWork.Factory;

    internal class ClientWorkspaceInfoController<WorkspaceType, VaultType> : WSInfo.WorkspaceInfoController<WorkspaceType, VaultType>, IClientWorkspaceInfoController<WorkspaceType, VaultType>
        where WorkspaceType : class, IClientWorkspace<VaultType>
        where VaultType : class, Client.Vault.IClientVault
    {
        private readonly Client.Workspace.Acl.IAcls acls;
        readonly IWorkspaceApi workspaceApi;

        readonly IClientAccounts accounts;

        readonly IClientWorkspaceUnitOfWorkFacory clientUnitOfWorkFactory;
        public ClientWorkspaceInfoController(
            Client.Workspace.Acl.IAcls acls,
            Logging.ILog applicationLog, 
            IWorkspaceApi workspaceApi, 
            IClientAccounts accounts, 
            WSInfo.IWorkspacesInfo<WorkspaceType, VaultType> workspaces,
            IClientWorkspaceUnitOfWorkFacory  clientUnitOfWorkFactory)
            : base(applicationLog, workspaces)
        {
            this.acls = acls;
            this.workspaceApi = workspaceApi;
            this.accounts = accounts;
            this.clientUnitOfWorkFactory = clientUnitOfWorkFactory;

        }

        public override void RetrieveAllRemoteWorkspaces()
        {
            // GetAll returns every local account, logged on or not; with none, the method returns
            // before any API call and the workspace list is left unchanged.
            var loggedOnAccounts = accounts.GetAll();
            if (loggedOnAccounts.Count == 0)
            {
                this.applicationLog.Info("No workspaces to retreive no local accounts found");
                return;
            }


            List<Fileserver> remoteFileServers = new List<Fileserver>();

            foreach (var account in loggedOnAccounts)
            {
                // One API call per account; an exception from any of them ends the refresh.
                var accountRemoteFileServers = workspaceApi.GetFileservers(account.Token);
                remoteFileServers.AddRange(accountRemoteFileServers);
            }

            // remore dups
            remoteFileServers = remoteFileServers.Distinct().ToList();
            // Distinct uses Fileserver's own equality, so fileservers returned for several
            // accounts collapse into one only if that equality compares by value.
            this.applicationLog.Info($"Received {remoteFileServers.Count} fileserver(s)");


            // Determine which are imported folder syncs

            List<DB.Client.Entity.Workspace> folderSyncs = GetImportedFolderSyncVaults();
            this.applicationLog.Info($"Received {folderSyncs.Count} imported folder sync vault(s)");


            List<WSInfo.WorkSpaceInfoBuilder> wsInfoBuilders = base.GetBuildersFromFileServers(remoteFileServers).ToList();

            // Must run before AdBuildersToWorkspaces so the folder-sync flag is already set when
            // the builders are added.
            UpdateFolderSyncBuilders(folderSyncs, wsInfoBuilders);


            base.AdBuildersToWorkspaces(wsInfoBuilders);
        }

        /// <summary>
        /// Gets the imported folder sync vaults on this machine for all local active acls
        /// </summary>
        public List<DB.Client.Entity.Workspace> GetImportedFolderSyncVaults()
        {
            List<DB.Client.Entity.Workspace> importedFolderVaults = new List<DB.Client.Entity.Workspace>();

            // The local unit of work stays open for the whole method so its replica query can run
            // after the roaming lookups; the nested roaming one is disposed first.
            using (var luw = clientUnitOfWorkFactory.GetLocalUnitOfWork())
            {

                // get all acl local acls
                List<DB.Client.Entity.Local.Acl> localAcls = luw.Acls.GetActiveAcls();

                //No acl no folder synss
                if (localAcls.Count == 0)
                {
                    this.applicationLog.Info($"No local imported folder sync vaults {localAcls.Count} no local active acls");
                    return importedFolderVaults;
                }

                using (var ruw = clientUnitOfWorkFactory.GetRoamingUnitOfWork())
                {
                    // get all roaming acls that correspond to the local acls ... i.e. we are a member of these workspaces
                    IEnumerable<string> localAclIDs = localAcls.Select(la => la.ID);
                    // Roaming ACLs are matched to the local active ACLs by ID; for example, local
                    // ACLs A and B with only A present in roaming data yield A and A's workspace
                    // ID.
                    List<DB.Client.Entity.Acl> roamingAcls = ruw
                        .Acls
                        .Find(ra => localAclIDs.Contains(ra.ID))
                        .ToList();
                    this.applicationLog.Info($"Found {roamingAcls.Count} roaming acl(s)");
                    // get the corresponding workspace ids
                    IEnumerable<string> roamingAclWorkspaceIDs = roamingAcls.Select(ra => ra.WorkspaceID);

                    // get all those workspaces...

                    importedFolderVaults.AddRange(ruw.Workspaces.Find(w => roamingAclWorkspaceIDs.Contains(w.ID)));


                    // remove all those who don't have a local replica...
                    List<LocalReplica> folderSyncLocalReplicas = luw.LocalReplicas.GetLocalReplicasByType(DB.Client.VirtualDriveType.EFolderSync);


                    this.applicationLog.Info($"Found  {folderSyncLocalReplicas.Count} folder sync local replica(s)");

                    // Example: workspaces w1 with replica r1 and w2 with replica r2, where only r1
                    // is a folder-sync replica, leave just w1.
                    importedFolderVaults = importedFolderVaults
                      .Where(w => folderSyncLocalReplicas
                      .Select(lr => lr.ID)
                      .Contains(w.LocalReplicaID))
                      .ToList();
                }
            }
            return importedFolderVaults;
        }


        public void UpdateFolderSyncBuilders(List<DB.Client.Entity.Workspace> wokrspaces, List<WSInfo.WorkSpaceInfoBuilder> wsBuilders)
        {
            // Matching is by name; builders with no matching workspace are left as they are, not
            // set to false.
            foreach (var wsb in wsBuilders.Where(wsb => wokrspaces.Any(ws => ws.Name == wsb.Name)))
            {
                wsb.SetIsFolderSync(true);
            }
        }

    }

}
