/*
 * Exposes the generic base repository for SystemIgnore rows through the ISystemIgnoreRepository
 * interface.
 */
using DB.Data;
using DB.Repository;

namespace DB.Client.Repository
{
    public class SystemIgnoreRepository
        : Repository<Entity.SystemIgnore>
        , ISystemIgnoreRepository
    {
        public SystemIgnoreRepository(IBraberiaContext context) : base(context)
        {
        }
    }
}
