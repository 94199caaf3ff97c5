/*
 * Gives the local workspace table only the generic repository operations, with no queries of its
 * own.
 */
using DB.Client.Entity.Local;
using DB.Data;
using DB.Repository;

namespace DB.Client.Repository.Local
{
    public class WorkspaceRepository : Repository<Workspace>, IWorkspaceRepository
    {
        public WorkspaceRepository(IBraberiaContext context) : base(context)
        {
        }
    }
}
