/*
 * Notification holding one text message, set by the constructor and marked as a data member.
 */
using System.Runtime.Serialization;

namespace Messaging.Notification
{
    public class Info : NotificationMessage
    {
        public Info(string message)
        {
            Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }
}
