/*
 * Unit of work over a workspace database that exposes only a client node repository; the explicit
 * interface property hands that same repository to callers typed against the shared workspace
 * interface.
 */
using DB.UnifOfWork;
using DB.Data;
using SyncLib.Client.DB.UnitOfWork;
using DB.Data.Connection;

namespace SyncLib.Client.DB
{
    public class WorkspaceUnitOfWork : global::DB.UnifOfWork.UnitOfWork, IClientIWorkspaceUnitOfWork
    {
        public IClientNodeRepository Nodes { get; private set; }
        SyncLib.DB.Repository.INodeRepository SyncLib.DB.UnitOfWork.IWorkspaceUnitOfWork.Nodes => Nodes;

        public WorkspaceUnitOfWork(IWorkspaceContext context) : base(context)
        {
            Nodes = new NodeRepository(_context as WorkspaceContext);
        }
        
        public WorkspaceUnitOfWork(ISqlLiteInfo databaseInfo) : this(new WorkspaceContext(databaseInfo))
        {
        }
    }
}
