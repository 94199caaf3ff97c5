/*
 * Supplies a workspace unit of work, which exposes the node repository.
 */
using SyncLib.DB.UnitOfWork;

namespace Sync.DB.UnitOfWork.Provider
{
    public interface IWorkspaceUnitOfWorkProvider
    {
        IWorkspaceUnitOfWork Get();
    }
}
