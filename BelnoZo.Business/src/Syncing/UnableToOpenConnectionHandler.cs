/*
 * Only the exact line "Unable to open connection:" matches. It is reported to the callback as no
 * connection, without an error report.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class UnableToOpenConnectionHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                return pInfo.Equals("Unable to open connection:");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onNoConnection();
            }
        }
    }
}
