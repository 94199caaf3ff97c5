/*
 * Stores named string settings in a cache, with lookups that can create a missing setting and fill
 * in a default value.
 */
using Logging;
using BelnoZo.Data.Workspace;
using BelnoZo.Data.Workspace.Relational;
using Utilities;

namespace BelnoZo.Business
{
    public class LocalSettingFactory : CachedFactory<LocalSetting>, ILocalSettingFactory
    {
        public static ILocalSettingFactory _objFactory;

        public static ILocalSettingFactory getInstance()
        {
            if (_objFactory == null)
            {
                _objFactory = new LocalSettingFactory();
            }
            return _objFactory;
        }

        public LocalSetting getByName(string strName)
        {
            // Scans from the end, so if two entries share a name, the one later in the cache list
            // is returned. Names are compared case-sensitively.
            for (int i = CachedObjects.Count - 1; i >= 0; i--)
            {
                if (CachedObjects[i].Name.Equals(strName))
                {
                    return CachedObjects[i];
                }

            }
            return null;
        }

        /// <summary>
        /// A missing setting is created and persisted with an empty value, then a null or
        /// whitespace value is replaced by the default and persisted again. An existing non-blank
        /// value is returned unchanged.
        /// </summary>
        public LocalSetting getByName(string sName, string sDefaultValue)
        {
            var localSetting = this.getByName(sName);
            if (localSetting == null)
            {
                localSetting = this.Create();
                localSetting.Name = sName;
                this.Update(localSetting);
            }

            if (string.IsNullOrWhiteSpace(localSetting.Value))
            {
                localSetting.Value = sDefaultValue;
                this.Update(localSetting);
            }

            return localSetting;
        }

        public void updateByName(string sName, string sValue)
        {
            // Passing sValue as the default means a new or blank setting already holds sValue, so
            // the check below skips a second write. For example, an existing "a" updated to "b"
            // takes one Update, while a missing name takes two Updates inside getByName and none
            // here.
            LocalSetting vLocalSetting = getByName(sName, sValue);
            if (!string.Equals(vLocalSetting.Value, sValue))
            {
                vLocalSetting.Value = sValue;
                Update(vLocalSetting);
            }
        }
    }
}
