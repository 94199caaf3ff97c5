/*
 * Bundles the seven roaming repositories behind one unit of work. Unlike the local unit of work,
 * it is also IDisposable, so a caller can dispose of it when finished.
 */
using DB.Client.Repository;
using DB.UnifOfWork;
using System;

namespace DB.Client.UoW {
    public interface IClientRoamingUnitOfWork : IUnitOfWork, IDisposable {
        IAccountRepository Accounts { get; }
        IAclRepository Acls { get; }
        ILocalReplicaRepository LocalReplicas { get; }
        IPermissionRepository Permissions { get; }
        ISettingRepository Settings { get; }
        IUserIgnoreRepository UserIgnores { get; }
        IWorkspaceRepository Workspaces { get; }
    }
}
