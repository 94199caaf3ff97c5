/*
 * Contract for tracking pending requests by message ID, so that responses reach their senders.
 */
using System;
using Messaging.Response;

namespace Messaging.Client
{
    public interface IRequestManager
    {
        int CurrentRequestCount { get; }

        bool Add(Guid requestMessageID, IMessageSender messageSender);

        bool Remove(Guid requestMessageID);

        bool NotifyResponse(IResponseMessage responseMessage);
    }
}
