/*
 * Records the file named after "Failed: The file " at the start of a line as a failed path with a
 * generic error.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class FailedFileHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"^Failed: The file (.*)$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match m)
            {
                if (m.Groups.Count == 2)
                {
                    // The capture runs to the end of the line, so any words after the name stay in
                    // the path; Trim only removes surrounding whitespace.
                    String path = m.Groups[1].Value.Trim();
                    pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.GENERIC_ERROR);
                }
            }
        }
    }
}
