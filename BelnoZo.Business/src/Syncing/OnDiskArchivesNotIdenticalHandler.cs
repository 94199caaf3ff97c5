/*
 * On the exact fatal line saying the on-disk archives are not identical, logs a corrupt-archive
 * report and asks the callback to remove the archives.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class OnDiskArchivesNotIdenticalHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                // Equals needs the whole line to match, including the trailing period.
                return pInfo.Equals("Fatal error: Internal error: On-disk archives are not identical.");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_CORRUPT_ARCHIVE, "Unison reported an internal error: On-disk archives are not identical: removing archives on both machines...");
                pHandlerCallback.requestArchiveRemoval();
            }
        }
    }
}
