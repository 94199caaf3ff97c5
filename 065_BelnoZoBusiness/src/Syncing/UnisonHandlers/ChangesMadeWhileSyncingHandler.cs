using System.Text.RegularExpressions;
using Problems.Sync;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    //   progress: Failed: The source file <path> has been modified while synchronization is running: not propagating
    //                                                            [FAILED]

    public class ChangesMadeWhileSyncingHandler : RegexHandler
    {
        /// <summary>
        /// The pattern is greedy, so the captured path also takes any trailing text on the same
        /// line.
        /// </summary>
        protected override string Pattern => @"Failed: The source file (.*)";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            if (match.Groups.Count == 2)
            {
                var sourcefilename = match.Groups[1].Value;
                pHandlerCallback.addFailedPath(sourcefilename, SyncError.CHANGES_DURING_SYNC);
            }
        }
    }
}
