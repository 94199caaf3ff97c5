using DB.Client.Entity.Local;
using DB.Repository;

namespace DB.Client.Repository.Local
{
    /// <summary>
    /// Local workspace rows (written from its users, WorkspaceRepository and IClientLocalUnitOfWork;
    /// no copy of it was in the tree).
    /// </summary>
    public interface IWorkspaceRepository : IRepository<Workspace>
    {
    }
}
