/*
 * Maps the roaming public.localreplica table with an auto-sync interval, a file-system sync delay
 * and a creation time.
 */
using DB.Data;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace DB.Client.Entity
{
    [Table("localreplica", Schema="public")]
    public class LocalReplica : DB.Models.Entity
    {
        public int AutoSyncInterval { get; set; }
        public int FileSystemSyncDelay { get; set; }
        
        public DateTime CreationDstamp { get; set; }
    }
}
