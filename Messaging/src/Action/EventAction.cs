/*
 * Base for actions that handle an incoming event request. Start returns an untyped
 * IResponseMessage, and the client and message pass on to BaseAction.
 */
using Messaging.Client;
using Messaging.Request;
using Messaging.Response;

namespace Messaging.Action
{
    public interface IEventAction<out I> : IAction where I : IRequestMessage
    {
        IResponseMessage Start();
    }

    public abstract class EventAction<I> : BaseAction<I>, IEventAction<I> where I : IRequestMessage
    {
        public abstract IResponseMessage Start();

        public EventAction(ISyncClient pClient, I pMessage) : base(pClient, pMessage)
        {
        }
    }
}
