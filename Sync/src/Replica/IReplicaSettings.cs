/*
 * Reads and writes settings by name, and both methods return a Setting.
 */
using SyncLib.DB.Models;

namespace Sync.Replica
{
    public interface IReplicaSettings
    {
        Setting GetByName(string name);
        Setting SetByName(string name, object value);
    }
}
