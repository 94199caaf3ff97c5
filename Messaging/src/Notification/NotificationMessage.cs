/*
 * Abstract base for notifications; RequestMessage gives each one type Notification and a fresh
 * Guid.
 */
using Messaging.Enum;
using Messaging.Request;

namespace Messaging.Notification
{
    public abstract class NotificationMessage : RequestMessage, INotificationMessage
    {
        public NotificationMessage() : base(MessageType.Notification)
        {
        }
    }
}
