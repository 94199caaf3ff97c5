using DB.Client.Repository.Local;
using DB.UnifOfWork;

namespace DB.Client.UoW.Local {
    /// <summary>
    /// Groups the local repositories. Like the roaming one it is an IUnitOfWork.
    /// </summary>
    public interface IClientLocalUnitOfWork : IUnitOfWork {
        IAccountRepository Accounts { get; }
        IAclRepository Acls { get; }
        ILocalReplicaRepository LocalReplicas { get; }
        ILocalSettingRepository LocalSettings { get; }
        IWorkspaceRepository Workspaces { get; }
    }
}
