/*
 * Local counterpart of the roaming settings store, with default-backed reads and updates but no
 * encryption-key overloads.
 */
using DB.Client.Entity.Local;
using DB.Repository;

namespace DB.Client.Repository.Local {
    public interface ILocalSettingRepository : IRepository<LocalSetting> {
        //setting
        string GetOrUpdateSettingByName(string settingName, string defaultValue);
	    void UpdateSettingByName(string settingName, string newValue);
    }
}
