using System;
using System.Collections.Concurrent;
using Messaging.Response;

namespace Messaging.Client
{
    /// <summary>
    /// Handles requestmessages for a client.
    /// Also raises timeoutevents for expired requestmessages.
    /// </summary>
    public class RequestManager : IRequestManager
    {
        /// <summary>
        /// Pending requests keyed by message id; the response carries the same id, which is how a
        /// reply finds its sender.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IMessageSender> requests =
                new ConcurrentDictionary<Guid, IMessageSender>();

        public int CurrentRequestCount => requests.Count;

        /// <summary> Add a new requestmessage. </summary>
        /// <param name="requestMessageID">Message id of the request message to add.</param>
        /// <param name="messageSender">The request sender.</param>
        /// <returns>True if successful, false if not.</returns>
        public bool Add(Guid requestMessageID, IMessageSender messageSender)
        {
            // False when the id is already pending; the first sender stays registered.
            return requests.TryAdd(requestMessageID, messageSender);
        }

        /// <summary> Remove a requestmessage from this RequestManager. </summary>
        /// <param name="requestMessageID">Message id of the request message to remove.</param>
        /// <returns>True if successful, false if not.</returns>
        public bool Remove(Guid requestMessageID)
        {
            return requests.TryRemove(requestMessageID, out var _);
        }

        /// <summary> Notify that a responsemessage is received. </summary>
        /// <param name="responseMessage">ResponseMessage that has been received.</param>
        /// <returns>True if a corresponding requestmessage has been found, false if not.</returns>
        public bool NotifyResponse(IResponseMessage responseMessage)
        {
            // A response whose id is not pending, such as one arriving after a timeout or cancel,
            // is dropped and yields false.
            if (requests.TryGetValue(responseMessage.ID, out var requestProperties))
            {
                // Removed before the response is handed over, so a duplicate response with the
                // same id finds nothing.
                Remove(responseMessage.ID);
                requestProperties.SetResponse(responseMessage);
                return true;
            }
            return false;
        }
    }
}
