/*
 * Maps the local public.account table: a string ID from LocalEntity, plus PwdEnc, PwdSalt, Version
 * and a local creation time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity.Local
{
    [Table("account", Schema="public")]
    public class Account : LocalEntity
    {
        public string PwdEnc { get; set; }
        public string PwdSalt { get; set; }
        public string Version { get; set; }
        public DateTime LocalCreationDstamp { get; set; }
    }
}
