/*
 * Maps the roaming public.workspace table, with its flags stored as strings, plus name, label,
 * URLs, a LocalReplicaID reference and a creation time.
 */
using DB.Models;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity
{
    [Table("workspace", Schema="public")]
    public class Workspace : DB.Models.Entity
    {
        public string AllowManualRevisions { get; set; }
        public string AutoConnect { get; set; }
        public string Email2FolderOnlyAllowTeamMembers { get; set; }

        public string Label { get; set; }
        /// <summary>
        /// WorkspaceRepository.GetByName matches on this exact value and takes only the first hit,
        /// so duplicate names resolve to one row.
        /// </summary>
        public string Name { get; set; }
        public string LocalReplicaID { get; set; }
        public string StorageApiUrl { get; set; }
        public string WebdavUrl { get; set; }
        public DateTime CreationDstamp { get; set; }
    }
}
