/*
 * Abstract base implementing ISubscriber, with all three operations left abstract for subclasses
 * to define.
 */
using Logging;
using Messaging.Client;

namespace AuthenticatedConnection.Subscribe
{
    public abstract class Subscriber : ISubscriber
    {
        public abstract bool Subscribe(ISyncClient connection);
        public abstract bool Unsubscribe(ISyncClient connection);
        public abstract bool Resubscribe(ISyncClient connection);
    }
}
