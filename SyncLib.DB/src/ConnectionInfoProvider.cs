using DB.Data.Connection;

namespace SyncLib.DB
{
    /// <summary>
    /// This is the info provider class which will provide the DBInfo which is responsible for the connection strings to the database
    /// Typical without doing anything the connections libs will throw an exception as soon as you want to connect to the database!
    /// This class need to be filled somewhere in the initial phase of the application. In the SyncService!
    /// </summary>
    public static class ConnectionInfoProvider
    {
        /// <summary>
        /// The Connection Infos
        /// </summary>
        public static IDbInfo Info { get; set; }
    }
}
