/*
 * Maps the local public.workspace table, keeping FullSyncStatus as a string that the two helper
 * methods convert to and from the enum.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity.Local
{
    [Table("workspace", Schema="public")]
    public class Workspace : LocalEntity
    {
        public string LastUpdateDstamp { get; set; }
        public string SynchronizerID { get; set; }
        public string FullSyncStatus { get; set; }
        public string Indexed { get; set; }
        
        public FullSyncStatus GetFullSyncStatus()
        {
            // this. picks the string property rather than the enum type of the same name; a null
            // value or an unknown name makes Enum.Parse throw.
            return (FullSyncStatus)Enum.Parse(typeof(FullSyncStatus), this.FullSyncStatus);
        }

        public void SetFullSyncStatus(FullSyncStatus pFullSyncStatus)
        {
            this.FullSyncStatus = pFullSyncStatus.ToString();
        }
    }
}
