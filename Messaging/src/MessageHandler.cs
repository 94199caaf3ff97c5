// Written from its caller 065 PersistentConnectionManager (await Messaging.MessageHandler.Handle(client, message)):
// runs the action registered for an incoming message and sends its reply back with the request's ID.
using System;
using System.Reflection;
using System.Threading.Tasks;
using Logging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Notification;
using Messaging.Request;
using Messaging.Response;

namespace Messaging
{
    public static class MessageHandler
    {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof(MessageHandler));

        /// <summary>
        /// Every message but a notification gets a reply: the action's response, or an Error status when no
        /// action handles the message or the action fails.
        /// </summary>
        public static async Task Handle(ISyncClient pClient, IRequestMessage pMessage)
        {
            if (pMessage == null)
                return;
            IResponseMessage lResponse = null;
            try
            {
                var lInfo = MessageProvider.FindAction(pMessage.GetType());
                if (lInfo == null)
                {
                    Log.Warn("No action for message " + pMessage);
                    lResponse = Failure(pMessage);
                }
                else
                {
                    var lAction = Activator.CreateInstance(lInfo.ActionType, pClient, pMessage);
                    var lStartAsync = lInfo.ActionType.GetMethod("StartAsync", Type.EmptyTypes);
                    if (lStartAsync != null)
                    {
                        var lTask = (Task)lStartAsync.Invoke(lAction, null);
                        await lTask.ConfigureAwait(false);
                        lResponse = (IResponseMessage)lTask.GetType().GetProperty("Result").GetValue(lTask);
                    }
                    else
                    {
                        lResponse = lInfo.ActionType.GetMethod("Start", Type.EmptyTypes).Invoke(lAction, null) as IResponseMessage;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Handling message " + pMessage + " failed", (e as TargetInvocationException)?.InnerException ?? e);
                lResponse = Failure(pMessage);
            }

            if (lResponse != null)
            {
                lResponse.ID = pMessage.ID;
                pClient.Send(lResponse);
            }
        }

        private static IResponseMessage Failure(IRequestMessage pMessage)
        {
            return pMessage is INotificationMessage ? null : MessageFactory.GetResponseMessage((RequestMessage)pMessage, ResponseCode.Error);
        }
    }
}
