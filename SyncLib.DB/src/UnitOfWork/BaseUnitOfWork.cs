using DB.Data;
using DB.UnifOfWork;
using SyncLib.DB.Repository;

namespace SyncLib.DB.UnitOfWork
{
    /// <summary>
    /// Base unit of work
    /// </summary>
    public abstract class BaseUnitOfWork : global::DB.UnifOfWork.UnitOfWork, IBaseUnitOfWork
    {
        /// <summary>
        /// Acls
        /// </summary>
        public IAclRepository Acls { get; protected set; }

        /// <summary>
        /// The Setting Repository
        /// </summary>
        public ISettingRepository Settings { get; protected set; }

        /// <summary>
        /// The IndexRepository
        /// </summary>
        public IIndexRepository Index { get; protected set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="context">Context</param>
        public BaseUnitOfWork(IBraberiaContext context) : base(context)
        {
        }
    }
}
