/*
 * Maps the local public.localsetting table of name/value pairs, whose Value LocalSettingRepository
 * stores encrypted with the OS credential.
 */
using DB.Data;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity.Local
{
    [Table("localsetting", Schema="public")]
    public class LocalSetting : DB.Models.Entity
    {
        public string Name { get; set; }
        public string Value { get; set; }
            
        public DateTime CreationDstamp { get; set; }
    }

}
