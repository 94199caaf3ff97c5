/*
 * Groups the roaming repositories around one ClientRoamingContext so they all work on the same
 * context. Both public constructors build that context, either from SqliteInfo or with its default
 * constructor, and hand it to the private constructor, which creates each repository.
 */
using DB.Client.Repository;
using DB.Client.Context;
using DB.Data.Connection;
using DB.UnifOfWork;

namespace DB.Client.UoW
{
    public class ClientRoamingUnitOfWork : UnitOfWork, IClientRoamingUnitOfWork
    {
        /// <summary>
        /// The as cast gives null if the base class holds a context of a different type.
        /// </summary>
        protected ClientRoamingContext Context => this._context as ClientRoamingContext;

        /// <summary>
        /// Every repository gets the same pContext instance that is also passed to the base
        /// UnitOfWork.
        /// </summary>
        private ClientRoamingUnitOfWork(ClientRoamingContext pContext) : base(pContext)
        {
            Accounts = new AccountRepository(pContext);
            Workspaces = new WorkspaceRepository(pContext);
            Settings = new SettingRepository(pContext);
            Acls = new AclRepository(pContext);
            Permissions = new PermissionRepository(pContext);
            UserIgnores = new UserIgnoreRepository(pContext);
            LocalReplicas = new LocalReplicaRepository(pContext);
        }

        public ClientRoamingUnitOfWork(SqliteInfo pInfo) : this(new ClientRoamingContext(pInfo))
        {}

        public ClientRoamingUnitOfWork() : this(new ClientRoamingContext())
        {}
        
        /// <summary>
        /// The setters are protected, so subclasses can swap a repository while outside callers can
        /// only read it.
        /// </summary>
        public IAccountRepository Accounts { get; protected set; }
        public IWorkspaceRepository Workspaces { get; protected set; }
        public ISettingRepository Settings { get; protected set; }
        public IAclRepository Acls { get; protected set; }
        public IPermissionRepository Permissions { get; protected set; }
        public IUserIgnoreRepository UserIgnores { get; protected set; }
        public ILocalReplicaRepository LocalReplicas { get; protected set; }
    }
}
