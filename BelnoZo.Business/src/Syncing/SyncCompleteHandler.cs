/*
 * Calls syncDidFinish when a line starts with "Synchronization complete", "No updates to
 * propagate" or "Synchronization incomplete". An incomplete run therefore also counts as finished.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class SyncCompleteHandler : Handler
        {
            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo = "")
            {
                pHandlerCallback.syncDidFinish();
            }

            protected override bool match(string pInfo)
            {
                return pInfo.StartsWith("Synchronization complete") || pInfo.StartsWith("No updates to propagate") || pInfo.StartsWith("Synchronization incomplete");
            }
        }
    }
}
