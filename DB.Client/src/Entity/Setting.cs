/*
 * Maps the roaming public.setting table of name/value pairs; SettingRepository may store Value
 * encrypted with a key the caller supplies.
 */
using DB.Data;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity
{
    [Table("setting", Schema="public")]
    public class Setting : DB.Models.Entity
    {
        public string Name { get; set; }
        public string Value { get; set; }
            
        public DateTime CreationDstamp { get; set; }
    }

}
