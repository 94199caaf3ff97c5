/*
 * Reacts to Unison's damaged-archive message by reporting it and requesting that the archives be
 * removed.
 */
using ErrorHandling;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class ArchiveSeemsDamagedHandler : Handler
    {
        protected override bool match(string pInfo)
        {
            // Both fragments must appear in the same text. Either one alone does not match.
            return pInfo.Contains("Archive file seems damaged ") &&
                   pInfo.Contains("throw away archives on both machines and try again");
        }

        protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
        {
            pHandlerCallback.onErrorReport(LogCode.UNISON_ARCHIVE_DAMAGED,
                "Unison reported that the archive file seems damaged: removing archives on both machines...");
            pHandlerCallback.requestArchiveRemoval();
        }
    }
}
