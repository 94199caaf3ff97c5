using Messaging.Client;

namespace AuthenticatedConnection.Factory
{
    /// <summary>
    /// Class for creating new sync clients used in the persistent connection manager. This class only has single responsibility of returning new instances,
    /// it does not support overloaded connection settings
    /// </summary>
    public class ConnectionFactory : IConnectionFactory
    {
        /// <summary>
        /// Virtual so tests or subclasses can supply other ISyncClient implementations.
        /// </summary>
        public virtual ISyncClient GetNewConnection()
        {
            return new SyncClient();
        }
    }
}
