/*
 * Notification message that adds no members to NotificationMessage.
 */
using Messaging.Notification;

namespace Sync.Messaging.Messages.Notification
{
    public class LogStatus : NotificationMessage
    {
    }
}
