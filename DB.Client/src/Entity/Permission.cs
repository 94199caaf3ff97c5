/*
 * Maps the public.permission table, one row per account, workspace and path, with the Allow flags,
 * Status and AccessType all stored as strings.
 */
using DB.Models;
using System;
using SyncLib.DB;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity
{
    [Table("permission", Schema="public")]
    public class Permission : DB.Models.Entity
    {
        public string AccountID { get; set; }
        public string WorkspaceID { get; set; }
        public string Path { get; set; }

        public string AllowWidget { get; set; }
        public string AllowFolderLink { get; set; }
        public string AllowInvite { get; set; }
        public string AllowEmail2Folder { get; set; }
        public string Status { get; set; }

        public string AccessType { get; set; }

        /// <summary>
        /// PermissionRepository sorts entries by this parsed enum value to keep the highest one per
        /// path; a null or unknown AccessType makes Enum.Parse throw.
        /// </summary>
        public SyncLib.DB.AccessType GetAccessType()
        {
            return (SyncLib.DB.AccessType)Enum.Parse(typeof(SyncLib.DB.AccessType), AccessType);
        }
    }
}
