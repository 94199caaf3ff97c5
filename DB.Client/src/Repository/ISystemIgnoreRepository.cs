using DB.Client.Entity;
using DB.Repository;

namespace DB.Client.Repository
{
    /// <summary>
    /// System ignore patterns (written from its user, SystemIgnoreRepository; no copy of it was in the tree).
    /// </summary>
    public interface ISystemIgnoreRepository : IRepository<SystemIgnore>
    {
    }
}
