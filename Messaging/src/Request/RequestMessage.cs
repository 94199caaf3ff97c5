/*
 * Abstract base for outgoing messages. Every instance gets a new Guid as its ID, and the type is
 * Request unless a subclass passes another MessageType.
 */
using Messaging.Enum;
using System;

namespace Messaging.Request
{
    public abstract class RequestMessage : Message, IRequestMessage
    {
        public RequestMessage() : base(MessageType.Request, Guid.NewGuid())
        {
        }

        public RequestMessage(MessageType pType) : base(pType, Guid.NewGuid())
        {
        }
    }
}
