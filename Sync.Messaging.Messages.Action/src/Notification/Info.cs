/*
 * Handles an Info notification by writing its message to this class's logger at info level. Start
 * returns nothing, so no reply is produced.
 */
using Logging;
using Messaging.Action;
using Messaging.Client;

namespace Sync.Messaging.Messages.Action.Notification
{
    public class Info : NotificationAction<global::Messaging.Notification.Info>
    {
        private static readonly ILog Log = LogManager.GetClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Info(SyncClient client, global::Messaging.Notification.Info request) : base(client, request)
        {
        }

        public override void Start()
        {
            Log.Info(Request.Message);
        }
    }
}
