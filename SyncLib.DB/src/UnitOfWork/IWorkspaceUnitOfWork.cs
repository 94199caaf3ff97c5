/*
 * Unit of work that exposes the node repository for a workspace.
 */
using DB.UnifOfWork;
using SyncLib.DB.Repository;


namespace SyncLib.DB.UnitOfWork
{
    public interface IWorkspaceUnitOfWork : IUnitOfWork
    {
        INodeRepository Nodes { get; }
    }
}
