/*
 * Two public constructors build a ClientLocalContext, from the given SqliteInfo or with no
 * arguments, and pass it to the constructor that takes that context.
 */
using DB.Client.Context.Local;
using DB.Data.Connection;
using DB.UnifOfWork;

namespace DB.Client.Workspace.UnitOfWork
{
    public partial class ClientLocalWorkspaceUnitOfWork : global::DB.UnifOfWork.UnitOfWork
    {
        public ClientLocalWorkspaceUnitOfWork(SqliteInfo pInfo) : this(new ClientLocalContext(pInfo))
        {
        }

        public ClientLocalWorkspaceUnitOfWork() : this (new ClientLocalContext())
        {
        }

    }
}
