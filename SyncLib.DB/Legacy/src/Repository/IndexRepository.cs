/*
 * Repository for Index entities that adds nothing beyond the base repository built on the given
 * context.
 */
using DB.Data;
using DB.Repository;
using SyncLib.DB.Models;
namespace SyncLib.DB.Repository
{
    public abstract class IndexRepository : Repository<Index>, IIndexRepository
    {
     
        protected IndexRepository(IBraberiaContext context) : base(context)
        { }
    }
}
