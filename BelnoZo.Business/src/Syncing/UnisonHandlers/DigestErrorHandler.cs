/*
 * Marks a file as `LOCKED_OR_DISAPPEARED` when Unison could not compute its digest.
 */
using System.Text.RegularExpressions;
using ErrorHandling;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class DigestErrorHandler : RegexHandler
    {
        /// <summary>
        /// Anchored, so the whole input must be the message ending with the colon. The path inside
        /// is trimmed.
        /// </summary>
        protected override string Pattern => @"^Error in digesting (.*):$";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            if (match.Groups.Count == 2)
            {
                string sFilePath = match.Groups[1].Value.Trim();

                pHandlerCallback.addFailedPath(sFilePath, Problems.Sync.SyncError.LOCKED_OR_DISAPPEARED);
            }
        }
    }
}
