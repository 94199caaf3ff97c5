/*
 * Reuses the shared index repository unchanged; only the constructor passes the context through.
 */
using DB.Data;
using DB.Models;
using DB.Repository;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Repository;

namespace SyncLib.Client.DB
{
    public class IndexRepository : SyncLib.DB.Repository.IndexRepository
    {
        public IndexRepository(IBraberiaContext context) : base(context)
        {
        }
    }
}
