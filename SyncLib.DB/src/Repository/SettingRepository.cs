/*
 * Stores named settings as text. SetByName looks the name up through GetByName, then either
 * updates the found entity or adds a new one, and returns that entity in both cases.
 */
using DB.Data;
using DB.Repository;
using System.Linq;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    public abstract class SettingRepository : Repository<Setting>, ISettingRepository
    {
        public SettingRepository(IBraberiaContext context) : base(context)
        {
        }

        public Setting GetByName(string name)
        {
            // Exact, case-sensitive name match; returns null when none.
            return Find(s => s.Name == name).FirstOrDefault();
        }

        public Setting SetByName(string name, object value)
        {
            var setting = GetByName(name);
            if (setting != null)
            {
                // The value is stored as its ToString() text, so 5 becomes "5" and true becomes
                // "True".
                setting.Value = value.ToString();
                Update(setting);
            }
            else
            {
                setting = new Setting()
                {
                    Name = name,
                    Value = value.ToString()
                };

                Add(setting);
            }

            return setting;
        }
    }
}
