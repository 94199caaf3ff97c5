/*
 * Each constructor builds a ClientRoamingContext, from SqliteInfo or by default, and chains to the
 * context-taking constructor.
 */
using DB.Client.Context;
using DB.Data.Connection;

namespace DB.Client.Workspace.UnitOfWork
{
    public partial class ClientRoamingWorkspaceUnitOfWork : DB.UnifOfWork.UnitOfWork, IClientRoamingWorkspaceUnitOfWork
    {
        public ClientRoamingWorkspaceUnitOfWork(SqliteInfo pInfo) : this(new ClientRoamingContext(pInfo))
        {
        }

        public ClientRoamingWorkspaceUnitOfWork() : this(new ClientRoamingContext())
        {
        }

        /// <summary>
        /// Gives null if _context is not a ClientRoamingContext, since the as cast does not throw.
        /// </summary>
        protected ClientRoamingContext Context => _context as ClientRoamingContext;
    }
}
