/*
 * Keeps local name/value settings encrypted with the OS credential through Crypter. Values are
 * encrypted before they are stored and decrypted when read, so callers only handle plain text.
 * Lookups use the exact Name and take the first match.
 */
using DB.Client.Entity.Local;
using DB.Data;
using DB.Repository;
using Encryption;
using System;
using System.Linq;

namespace DB.Client.Repository.Local
{
    public class LocalSettingRepository : Repository<LocalSetting>, ILocalSettingRepository
    {
        public LocalSettingRepository(IBraberiaContext context) : base(context)
        {
        }
        
        public string GetOrUpdateSettingByName(string settingName, string defaultValue)
        {
            var setting = Find(s => s.Name == settingName).FirstOrDefault();

            if (setting != null)
            {
                // An existing value is decrypted and returned, and defaultValue is ignored even if
                // it differs.
                return Crypter.decryptWithOSCredential(setting.Value);
            }
            else
            {
                // A missing setting is stored with the encrypted default, while the plain default
                // is returned as is without going through encryption and back.
                var s = new LocalSetting
                {
                    Name = settingName,
                    Value = Crypter.encryptWithOSCredential(defaultValue),
                    CreationDstamp = DateTime.Now
                };

                Add(s);
                
                return defaultValue;
            }
        }

        public void UpdateSettingByName(string settingName, string newValue)
        {
            var setting = Find(s => s.Name == settingName).FirstOrDefault();
            // Encryption happens before the lookup result is checked, so both branches store the
            // same ciphertext.
            string readyToStore = Crypter.encryptWithOSCredential(newValue);
            if (setting != null)
            {
                setting.Value = readyToStore;
                // Only the first row with this name is changed; any other rows with the same name
                // keep their old values.
                Update(setting);
            }
            else
            {
                var s = new LocalSetting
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
