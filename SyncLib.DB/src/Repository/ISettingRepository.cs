/*
 * Reads and writes Setting rows by Name; SetByName accepts any value object.
 */
using DB.Repository;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    public interface ISettingRepository : IRepository<Setting>
    {
        Setting GetByName(string name);

        Setting SetByName(string name, object value);
    }
}
