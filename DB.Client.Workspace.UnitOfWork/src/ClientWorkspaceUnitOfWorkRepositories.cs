/*
 * Gives the roaming and local workspace units of work their repository sets, declared on the
 * interfaces and built in the classes' private constructors. Each constructor passes its context
 * to the base and builds every repository on that same context, so all repositories of one unit of
 * work share it. The roaming set has a permission repository and the local set does not.
 */
using System;
using DB.Client.Context;
using DB.Client.Context.Local;
using DB.UnifOfWork;
using Roaming = DB.Client.Repository;
using Local = DB.Client.Repository.Local;

namespace DB.Client.Workspace.UnitOfWork
{
    // The repositories the workspace code (029) uses on these units of work; none of the three
    // copies of the classes declared them. Same repositories as DB.Client's unit-of-work classes.

    public interface IClientRoamingWorkspaceUnitOfWork : IUnitOfWork, IDisposable
    {
        Roaming.IAclRepository Acls { get; }
        Roaming.IWorkspaceRepository Workspaces { get; }
        Roaming.IPermissionRepository Permissions { get; }
        Roaming.ILocalReplicaRepository LocalReplicas { get; }
    }

    public interface IClientLocalWorkspaceUnitOfWork : IUnitOfWork, IDisposable
    {
        Local.IAclRepository Acls { get; }
        Local.IWorkspaceRepository Workspaces { get; }
        Local.ILocalReplicaRepository LocalReplicas { get; }
    }

    public partial class ClientRoamingWorkspaceUnitOfWork
    {
        /// <summary>
        /// Being private, this constructor can be called only from inside the class. Each
        /// repository is created once here and then exposed through a get-only property.
        /// </summary>
        private ClientRoamingWorkspaceUnitOfWork(ClientRoamingContext pContext) : base(pContext)
        {
            Acls = new Roaming.AclRepository(pContext);
            Workspaces = new Roaming.WorkspaceRepository(pContext);
            Permissions = new Roaming.PermissionRepository(pContext);
            LocalReplicas = new Roaming.LocalReplicaRepository(pContext);
        }

        public Roaming.IAclRepository Acls { get; }
        public Roaming.IWorkspaceRepository Workspaces { get; }
        public Roaming.IPermissionRepository Permissions { get; }
        public Roaming.ILocalReplicaRepository LocalReplicas { get; }
    }

    public partial class ClientLocalWorkspaceUnitOfWork
    {
        /// <summary>
        /// Local units of work build no permission repository, matching
        /// IClientLocalWorkspaceUnitOfWork.
        /// </summary>
        private ClientLocalWorkspaceUnitOfWork(ClientLocalContext pContext) : base(pContext)
        {
            Acls = new Local.AclRepository(pContext);
            Workspaces = new Local.WorkspaceRepository(pContext);
            LocalReplicas = new Local.LocalReplicaRepository(pContext);
        }

        public Local.IAclRepository Acls { get; }
        public Local.IWorkspaceRepository Workspaces { get; }
        public Local.ILocalReplicaRepository LocalReplicas { get; }
    }
}
