/*
 * Wraps a ClientRoamingContext in the base unit of work, building that context from the given
 * SqliteInfo or with its parameterless constructor.
 */
using DB.Client.Context;
using DB.Data.Connection;

namespace DB.Client.Workspace.UnitOfWork
{
    public class ClientRoamingWorkspaceUnitOfWork : DB.UnifOfWork.UnitOfWork, IClientRoamingWorkspaceUnitOfWork
    {
        public ClientRoamingWorkspaceUnitOfWork(SqliteInfo pInfo)
            : base(new ClientRoamingContext(pInfo))
        {

        }

        public ClientRoamingWorkspaceUnitOfWork()
            : base(new ClientRoamingContext())
        {

        }

        /// <summary>
        /// Hides the base Context with a typed view; the as-cast yields null when _context is not a
        /// ClientRoamingContext.
        /// </summary>
        protected new ClientRoamingContext Context
        {
            get
            {
                return _context as ClientRoamingContext;
            }
        }
    }
}
