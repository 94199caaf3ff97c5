/*
 * Handles "Failed [<path>]: Error in rsync sender:" lines. The bracketed path is named in an error
 * report and recorded as a failed path with a generic error.
 */
using System;
using System.Text.RegularExpressions;
using BelnoZo.Utility;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class RsyncErrorHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The whole line must match and must end with the colon, so any further text
                    // on that line prevents a match.
                    return @"^Failed \[(.*)\]: Error in rsync sender:$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2) {
                    String filePath = match.Groups[1].Value.Trim();

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_ERROR,
                        String.Format("Failed to sync the file: \"{0}\".", filePath));
                    pHandlerCallback.addFailedPath(filePath, Problems.Sync.SyncError.GENERIC_ERROR);
                }
            }
        }
    }
}
