/*
 * Entity row granting an account a text-valued access type on a path within a workspace.
 */
using DB.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace SyncLib.DB.Models
{
    public class Acl : Entity
    {
        [Column("accountname")]
        [MaxLength(16)]
        public string AccountName { get; set; }
        [Column("workspacename")]
        [MaxLength(16)]
        public string WorkspaceName { get; set; }
        public string AccessType { get; set; }
        [Column("path")]
        [MaxLength(1000)]
        public string Path { get; set; }

        /// <summary>
        /// Lowercased Path used as a lookup key; it is empty for a null or empty Path and is
        /// skipped by data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public string PathKey => (string.IsNullOrEmpty(Path) ? string.Empty : Path.ToLower());
    }
}
