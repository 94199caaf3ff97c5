/*
 * Maps the public.acl table, linking a workspace ID to an account ID with a creation timestamp.
 */
using DB.Models;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity
{
    [Table("acl", Schema="public")]
    public class Acl : DB.Models.Entity
    {
        public string WorkspaceID { get; set; }
        public string AccountID { get; set; }

        public DateTime CreationDstamp { get; set; }
    }
}
