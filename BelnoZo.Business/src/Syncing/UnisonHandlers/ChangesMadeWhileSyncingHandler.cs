using System.Text.RegularExpressions;
using Problems.Sync;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    //   progress: Failed: The source file <path> has been modified while synchronization is running: not propagating
    //                                                            [FAILED]

    public class ChangesMadeWhileSyncingHandler : RegexHandler
    {
        /// <summary>
        /// The pattern is lazy, so the captured path stops before the trailing explanation on the same
        /// line.
        /// </summary>
        protected override string Pattern => @"(?m)Failed: The source file (.*?)(?: has been modified|\r?$)";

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
