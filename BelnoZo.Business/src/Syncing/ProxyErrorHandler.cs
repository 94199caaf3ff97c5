/*
 * A line containing "FATAL ERROR: Proxy Error" is reported to the callback as no connection, and
 * no error report is logged.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ProxyErrorHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                return pInfo.Contains("FATAL ERROR: Proxy Error");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onNoConnection();
            }
        }
    }
}
