/*
 * Unit of work that groups the ACL, index and settings repositories under one IUnitOfWork.
 */
using DB.UnifOfWork;
using SyncLib.DB.Repository;

namespace SyncLib.DB.UnitOfWork
{
    public interface IBaseUnitOfWork : IUnitOfWork
    {
        IAclRepository Acls { get; }
        IIndexRepository Index { get; }
        ISettingRepository Settings { get; }
    }
}
