/*
 * Disposable unit of work bundling the ACL, event, index and setting repositories.
 */
using DB.UnifOfWork;
using SyncLib.DB.Repository;
using System;

namespace SyncLib.DB.UnitOfWork
{
    public interface IBaseUnitOfWork : IUnitOfWork, IDisposable
    {
        IAclRepository Acls {get; }
        IEventRepository Events { get; }
        IIndexRepository Index { get; }
        ISettingRepository Settings { get; }
    }
}
