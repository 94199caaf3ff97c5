/*
 * Base for notification handlers. Start returns nothing, the class accepts only
 * INotificationMessage inputs, and the client and message pass on to BaseAction.
 */
using Messaging.Client;
using Messaging.Notification;
using Messaging.Request;

namespace Messaging.Action
{
    public interface INotificationAction<out I> : IAction where I : IRequestMessage
    {
        void Start();
    }

    public abstract class NotificationAction<I> : BaseAction<I>, INotificationAction<I> where I : INotificationMessage
    {
        public abstract void Start();

        public NotificationAction(ISyncClient pClient, I pMessage) : base(pClient, pMessage)
        {
        }
    }
}
