/*
 * Turns file server records into workspace info builders and feeds the built infos into a
 * workspace collection. The abstract controller keeps the log and the target IWorkspacesInfo given
 * at construction. Subclasses implement RetrieveAllRemoteWorkspaces, which can map servers with
 * GetBuildersFromFileServers and pass the resulting list to AdBuildersToWorkspaces.
 */
using System;
using DaldeNor;
using System.Collections.Generic;
using ClientAPI.Response.Object;
using Vault;
using Workspace.Factory;
using Logging;

namespace Workspace.Info
{
    public interface IWorkspaceInfoController<WorkspaceType, VaultType> 
                        where WorkspaceType: class, IWorkspace<VaultType> 
                        where VaultType: class, IVault
    {
        IEnumerable<WorkSpaceInfoBuilder> GetBuildersFromFileServers (
            List<Fileserver> fileServers);

        void RetrieveAllRemoteWorkspaces ();
    }

    internal abstract class WorkspaceInfoController<WorkspaceType, VaultType> 
        : IWorkspaceInfoController<WorkspaceType, VaultType> 
        where WorkspaceType: class, IWorkspace<VaultType> 
        where VaultType: class, IVault
    {
        protected readonly IWorkspacesInfo<WorkspaceType, VaultType> workspaces;
        protected readonly ILog applicationLog;

        public WorkspaceInfoController (ILog applicationLog,
          IWorkspacesInfo<WorkspaceType, VaultType> workspaces)
        {
            this.workspaces = workspaces;
            this.applicationLog = applicationLog;
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated: a null list throws
        /// only then, and each pass creates fresh builders. The folder-sync flag is never set here
        /// and stays false.
        /// </summary>
        public IEnumerable<WorkSpaceInfoBuilder> GetBuildersFromFileServers(
            List<Fileserver> fileServers)
        {
            foreach (Fileserver fs in fileServers) {
                yield return new WorkSpaceInfoBuilder (fs.Name)
                .SetLabel (fs.Label).SetStorageNode (fs.StorageNode)
                .SetStorageUrl (fs.StorageApiUrl)
                .SetWedBavUrl (fs.WebDAVUrl);
            }
        }

        public abstract void RetrieveAllRemoteWorkspaces ();

        /// <summary>
        /// Builds, logs and submits each builder in list order; the info's ToString supplies the
        /// logged text.
        /// </summary>
        protected void AdBuildersToWorkspaces(List<WorkSpaceInfoBuilder> builders)
        {
            foreach (WorkSpaceInfoBuilder builder in builders) {
                WorkspaceInfo workspaceInfo = builder.Build (); 
                applicationLog.Info (String.Format ("Add {0}", workspaceInfo));
                workspaces.UpdateAvailableWorkspaces (workspaceInfo);
            }
        }
    }
}
