/*
 * Source of a new client for each PersistentConnectionManager connection attempt.
 */
using Messaging.Client;

namespace Connection.Facotry
{
    public interface IConnectionFactory
    {
        ISyncClient GetNewConnection();
    }
}
