/*
 * Groups the local repositories for accounts, workspaces, ACLs, replicas and settings around one
 * ClientLocalContext, built the same way as in the roaming unit of work.
 */
using DB.Client.Repository.Local;
using DB.Client.Context.Local;
using DB.Data.Connection;
using DB.UnifOfWork;

namespace DB.Client.UoW.Local
{
    public class ClientLocalUnitOfWork : UnitOfWork, IClientLocalUnitOfWork
    {
        protected ClientLocalContext Context => this._context as ClientLocalContext;

        /// <summary>
        /// All five repositories share pContext, which is also passed to the base UnitOfWork.
        /// </summary>
        private ClientLocalUnitOfWork(ClientLocalContext pContext) : base(pContext)
        {
            Accounts = new AccountRepository(pContext);
            Workspaces = new WorkspaceRepository(pContext);
            Acls = new AclRepository(pContext);
            LocalReplicas = new LocalReplicaRepository(pContext);
            LocalSettings = new LocalSettingRepository(pContext);
        }

        public ClientLocalUnitOfWork(SqliteInfo pInfo) : this(new ClientLocalContext(pInfo))
        { }

        /// <summary>
        /// Builds the context with its default constructor, so the connection is whatever that
        /// constructor chooses.
        /// </summary>
        public ClientLocalUnitOfWork() : this(new ClientLocalContext())
        { }
        
        public IAccountRepository Accounts { get; protected set; }
        public IWorkspaceRepository Workspaces { get; protected set; }
        public IAclRepository Acls { get; protected set; }
        public ILocalReplicaRepository LocalReplicas { get; protected set; }
        public ILocalSettingRepository LocalSettings { get; protected set; }
    }
}
