/*
 * Groups the ACL, event, setting and index repositories behind one unit of work over a shared
 * context. Subclasses assign the repositories through the protected setters.
 */
using DB.Data;
using DB.UnifOfWork;
using SyncLib.DB.Repository;

namespace SyncLib.DB.UnitOfWork
{
    public abstract class BaseUnitOfWork : global::DB.UnifOfWork.UnitOfWork, IBaseUnitOfWork
    {
        public IAclRepository Acls { get; protected set; }

        public IEventRepository Events { get; protected set; }

        public ISettingRepository Settings { get; protected set; }
        
        public IIndexRepository Index { get; protected set; }

        public BaseUnitOfWork(IBraberiaContext context) : base(context)
        { }
    }
}
