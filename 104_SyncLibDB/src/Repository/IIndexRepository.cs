using DB.Repository;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    /// <summary>
    /// Index entries (written from its users: IBaseUnitOfWork.Index and IndexRepository; no copy of it was in the tree).
    /// </summary>
    public interface IIndexRepository : IRepository<Index>
    {
    }
}
