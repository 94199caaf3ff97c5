/*
 * Maps the local public.acl table, keeping a workspace key and a Status string that GetStatus
 * turns into an AclState.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity.Local
{
    [Table("acl", Schema="public")]
    public class Acl : LocalEntity
    {
        public string WorkspaceKey { get; set; }
        public string Status { get; set; }
        public DateTime CreationDstamp { get; set; }

        public AclState GetStatus()
        {
            // Enum.Parse is case-sensitive and throws if Status is null or not an AclState name.
            return (AclState)Enum.Parse(typeof(AclState), Status);
        }
    }
}
