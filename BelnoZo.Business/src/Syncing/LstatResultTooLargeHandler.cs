/*
 * Records the path inside "Result too large [lstat(...)]" as a failed path with
 * FILE_NAME_NOT_ALLOWED, exactly as reported and without trimming.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class LstatResultTooLargeHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // ResultTooLargeHandler uses the same pattern, but it records the path with
                    // GENERIC_ERROR after removing the local replica path.
                    return @"Result too large \[lstat\((.*)\)\]";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2) {
                    String duplicateFileName = match.Groups[1].Value;
                    pHandlerCallback.addFailedPath(duplicateFileName, Problems.Sync.SyncError.FILE_NAME_NOT_ALLOWED);
                }
            }
        }
    }
}
