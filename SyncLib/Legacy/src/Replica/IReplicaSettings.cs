/*
 * Reads and writes Setting records by name. SetByName accepts any object and returns a Setting.
 */
using SyncLib.DB.Models;

namespace SyncLib.Replica
{
    public interface IReplicaSettings
    {
        Setting GetByName(string name);
        Setting SetByName(string name, object value);
    }
}
