/*
 * Contract for subscribing, unsubscribing and resubscribing on a connection, each returning a
 * bool.
 */
using Messaging;
using Messaging.Client;

namespace Connection.Subscribe
{
    public interface ISubscriber
    {
        bool Subscribe(ISyncClient connection);
        bool Unsubscribe(ISyncClient connection);
        bool Resubscribe(ISyncClient connection);
    }
}
