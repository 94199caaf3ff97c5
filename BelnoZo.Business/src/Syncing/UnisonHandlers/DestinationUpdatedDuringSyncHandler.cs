/*
 * Marks a file as failed with `CHANGES_DURING_SYNC` when Unison reports that its destination
 * changed during the run.
 */
using System.Text.RegularExpressions;
using Problems.Sync;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    //                                                            [FAILED]
    //Failed [<path>]: Destination updated during synchronization
    //[END]
    public class DestinationUpdatedDuringSyncHandler : RegexHandler
    {
        protected override string Pattern => @"Failed \[(.*)\]: Destination updated during synchronization";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            if (match.Groups.Count == 2)
            {
                // The path between the square brackets is taken and trimmed of surrounding spaces.
                var relativeFailedFilename = match.Groups[1].Value.Trim();
                pHandlerCallback.addFailedPath(relativeFailedFilename, SyncError.CHANGES_DURING_SYNC);
            }
        }
    }
}
