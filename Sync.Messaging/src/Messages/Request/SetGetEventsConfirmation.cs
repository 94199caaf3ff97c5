/*
 * Request whose only content is the sync ID, stored as its task ID.
 */
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class SetGetEventsConfirmation : RequestMessage
    {
        public SetGetEventsConfirmation(Guid syncId)
        {
            TaskID = syncId;
        }
    }
}
