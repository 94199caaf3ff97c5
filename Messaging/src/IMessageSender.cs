using System.Threading;
using System.Threading.Tasks;
using Messaging.Response;

namespace Messaging
{
    /// <summary>
    /// an implementation of the messagesender object pattern.
    /// task not only notifies the server, but also allows synchronous waiting for a response.
    /// </summary>
    public interface IMessageSender
    {
        /// <summary>
        /// Sends a notify to the remoteclient.
        /// The responsemessage will not be returned to the sending client.
        /// </summary>
        void Notify();

        /// <summary>
        /// Sends the request belonging to this RequestSender,
        /// and stores the response in this RequestSender.
        /// </summary>
        Task<IResponseMessage> Send(CancellationToken pCancellationToken = default);

        /// <summary> the messagereceived event callback. </summary>
        /// <param name="pMessage">Received message.</param>
        void SetResponse(IResponseMessage pMessage);
    }
}
