/*
 * Maps the public.userignore table, which holds Pattern entries per workspace with Active, Type
 * and UnisonType kept as strings.
 */
using DB.Models;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity
{
    [Table("userignore", Schema="public")]
    public class UserIgnore : DB.Models.Entity
    {
        public string WorkspaceID { get; set; }
        public string Active { get; set;}
        public string Pattern { get; set;}

        public string Type { get; set;}

        public string UnisonType { get; set; }
    }
}
