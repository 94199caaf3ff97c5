using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using DB.Models;

namespace SyncLib.DB.Models
{
    /// <summary>
    /// The Acl (Access Control List)
    /// </summary>
    public class Acl : Entity
    {
        /// <summary>
        /// The AccountName (User)
        /// </summary>
        [Column("accountname")]
        [MaxLength(16)]
        public string AccountName { get; set; }

        /// <summary>
        /// The WorkspacName
        /// </summary>
        [Column("workspacename")]
        [MaxLength(16)]
        public string WorkspaceName { get; set; }

        /// <summary>
        /// The AccessType
        /// </summary>
        public string AccessType { get; set; }

        /// <summary>
        /// The Path
        /// </summary>
        [Column("path")]
        [MaxLength(1000)]
        public string Path { get; set; }

        /// <summary>
        /// PathKey
        /// </summary>
        [IgnoreDataMember]
        public string PathKey
        {
            get
            {

                // A null or empty Path both give an empty key, so root-style entries share the key
                // "".
                if (string.IsNullOrEmpty(Path))
                    return string.Empty;

                // Lower-cased with the current culture, in the same way as the event keys.
                return Path.ToLower();

            }
        }
    }
}
