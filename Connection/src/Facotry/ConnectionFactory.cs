/*
 * Default factory that returns a new SyncClient per call; GetNewConnection is virtual, so
 * subclasses can override it.
 */
using Messaging.Client;

namespace Connection.Facotry
{
    public class ConnectionFactory : IConnectionFactory
    {
        public virtual ISyncClient GetNewConnection()
        {
            return new SyncClient();
        }
    }
}
