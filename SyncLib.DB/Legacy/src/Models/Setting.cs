/*
 * Name and value entity, both strings, read by name through ISettingRepository.
 */
using DB.Models;

namespace SyncLib.DB.Models
{
    public class Setting : Entity
    {       
        public Setting()
        {
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
