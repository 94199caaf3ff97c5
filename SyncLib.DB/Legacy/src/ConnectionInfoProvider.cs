/*
 * Holds one process-wide database connection info object that any caller can read or replace
 * through a static property.
 */
using DB.Data.Connection;

namespace SyncLib.DB
{
    public static class ConnectionInfoProvider  
    {
        public static IDbInfo Info { get; set; }         
    }
}
