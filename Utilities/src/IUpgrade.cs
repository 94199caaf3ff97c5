namespace Utilities
{
    /// <summary>
    /// Hook run before a database upgrade. The database is closed before upgrade is called, so
    /// implementations must open their own connections.
    /// </summary>
    public interface IUpgrade
    {
        /// <summary>
        /// Upgrade method to be defined by implementations
        /// prior to a DB upgrade the Application will check if an upgrade is required
        /// and call this method after closing the DB so there are no impacts with that
        /// </summary>
        /// <returns>true if upgrade succeeded</returns>
        bool upgrade();
    }
}
