/*
 * Builds a ClientLocalContext, from the given SqliteInfo or with its default constructor, and
 * chains to the constructor that takes a context.
 */
using DB.Client.Context.Local;
using DB.Data.Connection;

namespace DB.Client.Workspace.UnitOfWork
{
    public partial class ClientLocalWorkspaceUnitOfWork : DB.UnifOfWork.UnitOfWork, IClientLocalWorkspaceUnitOfWork
    {
        public ClientLocalWorkspaceUnitOfWork(SqliteInfo pInfo) : this(new ClientLocalContext(pInfo))
        {
        }        

        public ClientLocalWorkspaceUnitOfWork() : this(new ClientLocalContext())
        {
        }      
    }
}
