using Messaging.Client;
using Messaging.Request;
using Messaging.Response;

namespace Messaging.Action
{
    /// <summary>
    /// Handler for an incoming request that returns its typed response synchronously.
    /// </summary>
    public interface IRequestAction<out I, O> : IAction where I : IRequestMessage where O : IResponseMessage
    {
        O Start();
    }

    /// <summary> Action that handles an incoming RequestMessage. This means that this server will return the requested items. </summary>
    public abstract class RequestAction<I, O> : BaseAction<I>, IRequestAction<I, O> where I : IRequestMessage where O : IResponseMessage
    {
        /// <summary>
        /// Runs synchronously and returns the response to the remote side.
        /// </summary>
        public abstract O Start();

        public RequestAction(ISyncClient pClient, I pRequest) : base(pClient, pRequest)
        {
        }
    }
}
