/*
 * Abstract base for event messages; the inherited request constructor sets type Request and a
 * fresh Guid.
 */
using Messaging.Enum;
using Messaging.Request;

namespace Messaging.Event
{
    public abstract class EventMessage : Messaging.Request.RequestMessage, IEventMessage
    {
        protected EventMessage() { }
    }
}
