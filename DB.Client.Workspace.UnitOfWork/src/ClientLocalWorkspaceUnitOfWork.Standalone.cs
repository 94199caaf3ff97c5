/*
 * Wraps a ClientLocalContext in the base unit of work, building that context either from the given
 * SqliteInfo or with its parameterless constructor.
 */
using DB.Client.Context.Local;
using DB.Data.Connection;

namespace DB.Client.Workspace.UnitOfWork
{
    public class ClientLocalWorkspaceUnitOfWork : DB.UnifOfWork.UnitOfWork, IClientLocalWorkspaceUnitOfWork
    {
        public ClientLocalWorkspaceUnitOfWork(SqliteInfo pInfo)
            : base(new ClientLocalContext(pInfo))
        {

        }

        public ClientLocalWorkspaceUnitOfWork()
            : base(new ClientLocalContext())
        {

        }

    }
}
