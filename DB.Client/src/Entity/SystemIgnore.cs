/*
 * Maps each row of the public.systemignore table to an entity carrying two pattern strings.
 */
using System.ComponentModel.DataAnnotations.Schema;
using DB.Models;

namespace DB.Client.Entity
{
    [Table("systemignore", Schema = "public")]
    public class SystemIgnore : Models.Entity
    {
        public string FSWatcherPattern { get; set; }
        public string UnisonPattern { get; set; }
    }
}
