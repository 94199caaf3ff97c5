/*
 * Supplies a base unit of work holding the ACL, index and settings repositories.
 */
using SyncLib.DB.UnitOfWork;

namespace Sync.DB.UnitOfWork.Provider
{
    public interface IBaseUnitOfWorkProvider
    {
        IBaseUnitOfWork Get();
    }
}
