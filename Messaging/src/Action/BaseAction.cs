using Messaging.Client;
using Messaging.Request;

namespace Messaging.Action
{
    /// <summary> Input of an action. </summary>
    public abstract class BaseAction<I> : IAction where I : IRequestMessage
    {
        ///<summary>The inputobject.</summary>
        protected I Request { get; private set; }

        ///<summary>The client that handles the incoming input.</summary>
        protected ISyncClient Client { get; private set; }

        public BaseAction(ISyncClient pClient, I pRequest)
        {
            Client = pClient;
            Request = pRequest;
        }
    }
}
