/*
 * Maps the local public.localreplica table, storing the drive type as a string and turning it back
 * into a VirtualDriveType with a fallback.
 */
using DB.Data;
using DaldeNor;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity.Local
{
    [Table("localreplica", Schema="public")]
    public class LocalReplica : LocalEntity
    {
        public string Type { get; set; }
        public string Version { get; set; }
        public string DataPath { get; set; }
        public string PreferredPath { get; set; }
        public string CurrentPath { get; set; }
        
        public VirtualDriveType GetVirtualDriveType()
        {
            // Any parse failure yields AutoDetect instead of an exception, for example a null Type
            // or a Type of "Foo" that is not a member name.
            try
            {
                return (VirtualDriveType)Enum.Parse(typeof(VirtualDriveType), Type);
            }
            catch(Exception)
            {
                return VirtualDriveType.AutoDetect;
            }
        }
    }
}
