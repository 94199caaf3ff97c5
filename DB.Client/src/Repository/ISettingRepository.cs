/*
 * Named settings in the roaming store: each read takes a default value, and both reads and updates
 * have an overload that adds an encryption key.
 */
using DB.Client.Entity;
using DB.Repository;

namespace DB.Client.Repository {
    public interface ISettingRepository : IRepository<Setting> {

        // settings
        string GetOrUpdateSettingByName(string settingName, string defaultValue);

        string GetOrUpdateSettingByName(string settingName, string defaultValue, string encryptionKey);

        void UpdateSettingByName(string settingName, string newValue);

        void UpdateSettingByName(string settingName, string newValue, string encryptionKey);
    }
}
