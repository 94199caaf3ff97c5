/*
 * Abstract base that leaves all three ISubscriber operations to subclasses.
 */
using Messaging;
using Messaging.Client;

namespace Connection.Subscribe
{
    public abstract class Subscriber : ISubscriber
    {
        public abstract bool Subscribe(ISyncClient connection);

        public abstract bool Unsubscribe(ISyncClient connection);
        public abstract bool Resubscribe(ISyncClient connection);
    }
}
