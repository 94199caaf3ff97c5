/*
 * Supplies a new ISyncClient for every connect attempt the manager makes.
 */
using Messaging.Client;

namespace AuthenticatedConnection.Factory
{
    public interface IConnectionFactory
    {
        ISyncClient GetNewConnection();
    }
}
