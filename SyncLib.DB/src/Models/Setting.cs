/*
 * Name and value pair stored as an entity; ISettingRepository reads and writes these rows by Name.
 */
using DB;
using System.ComponentModel.DataAnnotations.Schema;
using SyncLib.DB;

namespace SyncLib.DB.Models
{
    public class Setting : global::DB.Models.Entity
    {
        #region Columns

        public string Name { get; set; }

        public string Value { get; set; }

        #endregion

        #region Constructor

        public Setting()
        {
        }

        #endregion
    }
}
