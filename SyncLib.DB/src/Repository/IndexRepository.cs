using DB.Data;
using DB.Repository;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    /// <summary>
    /// The IndexRepository
    /// </summary>
    public abstract class IndexRepository : Repository<Index>, IIndexRepository
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="context">The BraberiaContext</param>
        protected IndexRepository(IBraberiaContext context) : base(context)
        {
        }
    }
}
