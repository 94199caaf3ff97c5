/*
 * Records the path from a "  partially transferred: <path>" line as a failed path with a generic
 * error.
 */
using BelnoZo.Utility;
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class PartiallyTransferredHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The pattern is anchored at the start of the line with exactly two spaces.
                    // The capture runs to the end of the line and is trimmed before use.
                    return @"^  partially transferred: (.*)";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2)
                {
                    String path = match.Groups[1].Value.Trim();
                    pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.GENERIC_ERROR);
                }
            }
        }
    }
}
