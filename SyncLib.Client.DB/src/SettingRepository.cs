/*
 * Reuses the shared setting repository unchanged over the given context.
 */
using DB.Data;
using DB.Repository;

namespace SyncLib.Client.DB
{
    public class SettingRepository : SyncLib.DB.Repository.SettingRepository
    {
        public SettingRepository(IBraberiaContext context) : base(context)
        {
        }
    }
}
