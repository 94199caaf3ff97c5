/*
 * Reads and writes roaming name/value settings, and can pass the values through Crypter with a key
 * from the caller. The two-argument overloads pass an empty key, which turns encryption off. The
 * three-argument overloads encrypt on write and decrypt on read when the key is non-empty.
 */
using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using System;
using System.Linq;
using Encryption;

namespace DB.Client.Repository
{
    public class SettingRepository : Repository<Setting>, ISettingRepository
    {
        public SettingRepository(IBraberiaContext context) : base(context)
        {
        }
        
        public string GetOrUpdateSettingByName(string settingName, string defaultValue)
        {
            return GetOrUpdateSettingByName(settingName, defaultValue, "");
        }

        public string GetOrUpdateSettingByName(string settingName, string defaultValue, string encryptionKey)
        {
            string ret = "";
            // Only the first setting with this name is used.
            var setting = Find(s => s.Name == settingName).FirstOrDefault();

            if (setting != null)
            {
                ret = setting.Value;
            }
            else
            {
                // A missing setting is created holding defaultValue exactly as given, with no
                // encryption.
                var s = new Setting
                {
                    Name = settingName,
                    Value = defaultValue,
                    CreationDstamp = DateTime.Now
                };

                Add(s);
                
                ret = defaultValue;
            }

            // With a key, whatever ret holds goes through Crypter.decrypt: either the stored value
            // or, on first use, the default exactly as it was passed in.
            if (string.IsNullOrEmpty(encryptionKey))
            {
                return ret;
            }
            
            return Crypter.decrypt(ret, encryptionKey);
        }
        
        public void UpdateSettingByName(string settingName, string newValue)
        {
            UpdateSettingByName(settingName, newValue, "");
        }

        public void UpdateSettingByName(string settingName, string newValue, string encryptionKey)
        {
            var setting = Find(s => s.Name == settingName).FirstOrDefault();
            // Example: with the key "k", the stored value is Crypter.encrypt(newValue, "k"); with
            // a null or empty key, newValue is stored unchanged.
            string readyToStore = !string.IsNullOrEmpty(encryptionKey) ? Crypter.encrypt(newValue, encryptionKey) : newValue;
            if (setting != null)
            {
                setting.Value = readyToStore;
                // Only the first row found is changed; any duplicates keep their values.
                Update(setting);
            }
            else
            {
                var s = new Setting
                {
                    Name = settingName,
                    Value = readyToStore,
                    CreationDstamp = DateTime.Now
                };

                Add(s);  
            }
        }
    }
}
