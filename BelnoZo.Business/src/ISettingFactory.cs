/*
 * Cached settings by name: a localized lookup with a default, a registry read, normal and forced
 * updates, and an isFixed check per key.
 */
using Utilities;

namespace BelnoZo.Business
{
    public interface ISettingFactory : ICachedFactory<Setting>
    {
        Setting getByName(string sName, bool bLocalized, string sDefaultValue);

        Setting getByName(string sName);

        string getRegistryValue(string sName);

        void updateByName(string sName, string sValue);

        void forceUpdateByName(string sName, string sValue);

        bool isFixed(string pKeyName);
    }
}
