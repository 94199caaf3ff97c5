/*
 * Writes the text of an Info notification to the console; MessageHandler creates it by reflection
 * when a notification's name is Info.
 */
using System;
using Messaging;
using Messaging.Messages;
using Messaging.Messages.Action;
using Messaging.Messages.Notification;

namespace SyncLib.Messages.Action.Notification
{
    public class Info : NotificationAction
    {
        public Info(SyncClient pClient, NotificationMessage pMessage)
            : base(pClient, pMessage)
        {

        }

        public override void Start()
        {
            Console.WriteLine((Message as Messaging.Messages.Notification.Info).Message);
        }
    }
}
