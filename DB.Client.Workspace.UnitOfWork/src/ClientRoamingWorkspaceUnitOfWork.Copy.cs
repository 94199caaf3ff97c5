/*
 * Public constructors create a ClientRoamingContext, from SqliteInfo or defaults, and pass it to
 * the private constructor, which gives it to the base UnitOfWork and builds the four repositories
 * on that same context.
 */
using DB.Client.Context;
using DB.Client.Repository;
using DB.Data.Connection;
using DB.Science;
using DB.UnifOfWork;

namespace DB.Client.Workspace.UnitOfWork
{
    public partial class ClientRoamingWorkspaceUnitOfWork : global::DB.UnifOfWork.UnitOfWork
    {
        private ClientRoamingWorkspaceUnitOfWork(ClientRoamingContext pContext) : base(pContext)
        {
            Acls = new AclRepository(pContext);
            Workspaces = new WorkspaceRepository(pContext);
            Permissions = new PermissionRepository(pContext);
            LocalReplicas = new LocalReplicaRepository(pContext);
        }

        public ClientRoamingWorkspaceUnitOfWork(SqliteInfo pInfo) : this(new ClientRoamingContext(pInfo))
        {
        }

        public ClientRoamingWorkspaceUnitOfWork() : this(new ClientRoamingContext())
        {
        }


        /// <summary>
        /// The as cast gives null, not an exception, if _context is not a ClientRoamingContext.
        /// </summary>
        protected ClientRoamingContext Context => _context as ClientRoamingContext;


    }
}
