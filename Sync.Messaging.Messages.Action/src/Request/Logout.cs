/*
 * Handles logout by removing the request's token from the client's auth context and acknowledging
 * with OK. As a plain RequestAction it gets no path or permission check.
 */
using Logging;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using Sync.Messaging.Messages.Request;

namespace Sync.Messaging.Messages.Action.Request
{
    public class Logout : RequestAction<Messages.Request.Logout, ACK>
    {        
        public Logout(ISyncClient pClient, Messages.Request.Logout pMessage) : base(pClient, pMessage)
        {
        }

        override public ACK Start()
        {
            Client.AuthContext.RemoveToken(Request.Token);
            return new ACK(Request.ID, ResponseCode.OK);
        }
    }
}
