/*
 * A line ending in "-- source file has disappeared!" is logged as a sync error, and a new full
 * sync is requested.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class SourceFileHasDisappeared : Handler
        {

            protected override bool match(string pInfo)
            {
                // This is a suffix test, so the path before the marker is not read.
                return pInfo.EndsWith("-- source file has disappeared!");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_ERROR, "A \"source file has disappeared\" error occurred, scheduling full sync");
                pHandlerCallback.requestNewFullSync();
            }

        }
    }
}
