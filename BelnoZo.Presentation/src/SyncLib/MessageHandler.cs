/*
 * Routes each message from the persistent connection to an action class found by reflection from
 * the message kind and name. init attaches the handler to the connection manager's messageReceived
 * event and stop detaches it. Notification and event actions just run, subscribe and unsubscribe
 * actions are also acknowledged, and a request's action result is sent back as the reply.
 */
using System;
using BelnoZo.Business;
using Messaging;
using Messaging.Enum;
using Messaging.Messages;
using Messaging.Messages.RequestResponse;
using Messaging.Messages.Action;
using Messaging.Messages.Events.Event;

namespace SyncLib
{
    public static class MessageHandler
    {
        public static void init()
        {
            PersistentConnectionManager.getInstance().messageReceived += PersistentConnectionManager_messageReceived;
        }

        public static void stop()
        {
            PersistentConnectionManager.getInstance().messageReceived -= PersistentConnectionManager_messageReceived;
        }

        private static void PersistentConnectionManager_messageReceived(SyncClient pClient, Message pMessage)
        {
            Type lActionType;
            if (pMessage is NotificationMessage)
            {
                // Type.GetType with no assembly name searches only the calling assembly and
                // mscorlib. For example, a notification named Info resolves to
                // SyncLib.Messages.Action.Notification.Info. If no class matches, the message
                // falls through to the later checks.
                lActionType = Type.GetType("SyncLib.Messages.Action.Notification." + pMessage.Name.ToString());
                if (lActionType != null)
                {
                    ((BaseAction)Activator.CreateInstance(lActionType, new Object[] { pClient, pMessage })).Start();
                    return;
                }
            }

            if (pMessage is Messaging.Messages.Events.Subscribe.SubscribeMessage)
            {
                lActionType = Type.GetType("SyncLib.Messages.Action.Subscribe." + pMessage.Name.ToString());
                if (lActionType != null)
                {
                    ((BaseAction)Activator.CreateInstance(lActionType, new Object[] { pClient, pMessage })).Start();

                    // The ACK goes out only after Start returns, and it carries the original
                    // message ID.
                    pClient.Send(new Messaging.Messages.Response.ACK(pMessage.ID, ResponseCode.Success).GetBytes());
                    return;
                }

            }

            if (pMessage is Messaging.Messages.Events.UnSubscribe.UnSubscribeMessage)
            {
                lActionType = Type.GetType("SyncLib.Messages.Action.UnSubscribe." + pMessage.Name.ToString());
                if (lActionType != null)
                {
                    ((BaseAction)Activator.CreateInstance(lActionType, new Object[] { pClient, pMessage })).Start();
                    pClient.Send(new Messaging.Messages.Response.ACK(pMessage.ID, ResponseCode.Success).GetBytes());
                }
                // Unlike the subscribe branch, this returns whether or not an action class was
                // found.
                return;
            }

            if (pMessage is Messaging.Messages.Events.Event.EventMessage)
            {
                lActionType = Type.GetType("SyncLib.Messages.Action.Event." + pMessage.Name.ToString());
                if (lActionType != null)
                {
                    ((EventAction)Activator.CreateInstance(lActionType, new Object[] { pClient, pMessage })).Start();
                }
                return;
            }

            if (pMessage is RequestMessage)
            {
                lActionType = Type.GetType("SyncLib.Messages.Action.Request." + pMessage.Name.ToString());
                if (lActionType != null)
                {
                    // The object that Start returns is cast to Message and serialized as the
                    // response to the client.
                    pClient.Send(((Message)((BaseAction)Activator.CreateInstance(lActionType, new Object[] { pClient, pMessage })).Start()).GetBytes());
                }

            }
        }
    }
}
