using DB.Client.Repository.Local;
using DB.UnifOfWork;

namespace DB.Client.UoW.Local {
    /// <summary>
    /// Groups the local repositories. Unlike the roaming one it is not IDisposable.
    /// </summary>
    public interface IClientLocalUnitOfWork {
        IAccountRepository Accounts { get; }
        IAclRepository Acls { get; }
        ILocalReplicaRepository LocalReplicas { get; }
        ILocalSettingRepository LocalSettings { get; }
        IWorkspaceRepository Workspaces { get; }
    }
}
