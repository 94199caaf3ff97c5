using DB.Repository;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    /// <summary>
    /// Index rows (written from IndexRepository and the unit of work, which name it; no further members are called).
    /// </summary>
    public interface IIndexRepository : IRepository<Index>
    {
    }
}
