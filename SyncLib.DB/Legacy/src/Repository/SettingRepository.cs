using DB.Data;
using DB.Repository;
using SyncLib.DB.Models;
using System.Linq;

namespace SyncLib.DB.Repository
{
    public abstract class SettingRepository : Repository<Setting>, ISettingRepository
    {
        #region Constructors
        public SettingRepository(IBraberiaContext context) : base(context)
        { }
        #endregion

        #region Retrieve

        /// <summary>
        /// Returns a setting by name
        /// </summary>
        /// <param name="name">Name of the setting</param>
        public Setting GetByName(string name)
        {
            return Find(s => s.Name == name).FirstOrDefault();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Sets a setting on the settings table by it's name
        /// </summary>
        /// <param name="name">The name of the setting</param>
        /// <param name="value">The value to set</param>
        public Setting SetByName(string name, object value)
        {
            var setting = GetByName(name);
            if (setting != null)
            {
                setting.Value = value.ToString();
                Update(setting);
            }
            else
            {
                setting = new Setting
                {
                    Name = name,
                    Value = value.ToString()
                };
                Add(setting);
            }
            return setting;

        }
        #endregion

    }
}
