/*
 * Async counterpart of the request action. Subclasses implement StartAsync, which returns a task
 * of the typed response, and hand the client and request to BaseAction's constructor.
 */
using System.Threading.Tasks;
using Messaging.Client;
using Messaging.Request;
using Messaging.Response;

namespace Messaging.Action
{
    public interface IAsyncRequestAction<out I, O> : IAction where I : IRequestMessage where O : IResponseMessage
    {
        Task<O> StartAsync();
    }

    public abstract class AsyncRequestAction<I, O> : BaseAction<I>, IAsyncRequestAction<I, O> where I : IRequestMessage where O : IResponseMessage
    {
        public abstract Task<O> StartAsync();

        public AsyncRequestAction(ISyncClient pClient, I pRequest) : base(pClient, pRequest)
        {
        }
    }
}
