/*
 * Abstract base for subscription requests; RequestMessage gives each one type Subscribe and a
 * fresh Guid.
 */
using Messaging.Enum;
using Messaging.Request;

namespace Messaging.Subscribe
{
    public abstract class SubscribeMessage : RequestMessage, ISubscribeMessage
    {
        public SubscribeMessage() : base(MessageType.Subscribe)
        {
        }
    }
}
