/*
 * Abstract base for unsubscribe requests; RequestMessage gives each one type UnSubscribe and a
 * fresh Guid.
 */
using Messaging.Enum;
using Messaging.Request;

namespace Messaging.UnSubscribe
{
    public abstract class UnSubscribeMessage : RequestMessage, IUnSubscribeMessage
    {
        public UnSubscribeMessage() : base(MessageType.UnSubscribe)
        {

        }
    }
}
