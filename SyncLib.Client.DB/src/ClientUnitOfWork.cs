/*
 * Bundles the client's repositories over one shared ClientContext, so each repository reads and
 * writes through the same context. Both constructors end in Setup, which builds every repository
 * on that context; the SQLite-info constructor first opens a new ClientContext. ClearIndex skips
 * the repositories and empties the IndexInfo table with raw SQL.
 */
using DB.Data;
using DB.Repository;
using DB.UnifOfWork;
using SyncLib.DB.Repository;
using SyncLib.DB.UnitOfWork;
using SyncLib.Client.DB.Repository.Index;
using DB.Data.Connection;

namespace SyncLib.Client.DB
{
    public class ClientUnitOfWork : BaseUnitOfWork, IClientUnitOfWork
    {
        public new IClientNodeRepository Nodes { get; private set; }
        /// <summary>
        /// Callers typed against the workspace interface get the same client node repository as the
        /// Nodes property above.
        /// </summary>
        SyncLib.DB.Repository.INodeRepository IWorkspaceUnitOfWork.Nodes => Nodes;
        public IIgnoreEventRepository IgnoreEvents { get; private set; }
        public IUnhandledFileSystemEventRepository UnhandledFileSystemEvents { get; private set; }
        public IIndexPathRepository PathsToIndex { get; private set; }
        public IUnhandledEventRepository UnhandledEvents { get; private set; }
        
        public new IClientEventRepository Events { get; private set; }
        
        public ClientUnitOfWork(ClientContext context) : base(context)
        {
            Setup();
        }

        public ClientUnitOfWork(ISqlLiteInfo pInfo) : this(new ClientContext(pInfo))
        {
            
        }

        void Setup()
        {
            Nodes = new NodeRepository(_context);
            Settings = new SettingRepository(_context);
            Index = new IndexRepository(_context);
            IgnoreEvents = new IgnoreEventRepository(_context);
            UnhandledFileSystemEvents = new UnhandledFileSystemEventRepository(_context);
            PathsToIndex = new IndexPathRepository(_context);
            UnhandledEvents = new UnhandledEventRepository(_context);
            Events = new EventRepository(_context);
        }
        
        public void ClearIndex()
        {
            _context.RunSql("DELETE FROM IndexInfo");
        }
    }
}
