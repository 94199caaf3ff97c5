/*
 * Setting storage with name lookup and a setter taking any object value.
 */
using DB.Repository;

namespace SyncLib.DB.Repository
{
    public interface ISettingRepository : IRepository<Models.Setting>
    {
        Models.Setting GetByName(string name);
        Models.Setting SetByName(string name, object value);
    }
}
