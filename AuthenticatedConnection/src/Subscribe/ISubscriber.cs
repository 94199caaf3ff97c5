/*
 * Contract for subscribing, unsubscribing and resubscribing on an ISyncClient, each operation
 * returning a bool.
 */
using AuthenticatedConnection.Manager;
using AuthenticatedConnection.Providers;
using Messaging.Client;

namespace AuthenticatedConnection.Subscribe
{
    public interface ISubscriber 
    {
        bool Subscribe(ISyncClient connection);
        bool Unsubscribe(ISyncClient connection);
        bool Resubscribe(ISyncClient connection);
    }
}
