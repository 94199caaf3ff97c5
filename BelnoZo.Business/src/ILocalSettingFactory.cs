/*
 * Cached local settings read and updated by name; one read overload takes a default value.
 */
using Utilities;

namespace BelnoZo.Business
{
    public interface ILocalSettingFactory : ICachedFactory<LocalSetting>
    {
        LocalSetting getByName(string sName, string sDefaultValue);

        LocalSetting getByName(string sName);

        void updateByName(string sName, string sValue);
    }
}
