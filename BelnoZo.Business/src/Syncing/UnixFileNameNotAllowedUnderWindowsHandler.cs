/*
 * Handles the full line "The name of this Unix file is not allowed under Windows.  (File
 * '<path>')". The quoted path is recorded as failed with FILE_NAME_NOT_ALLOWED, then the matched
 * line is logged.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class UnixFileNameNotAllowedUnderWindowsHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The pattern is anchored at both ends, with two spaces after the period, and
                    // the path is taken without trimming.
                    return @"^The name of this Unix file is not allowed under Windows.  \(File '(.*)'\)$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2) {

                    String invalidPath = match.Groups[1].Value;


                    pHandlerCallback.addFailedPath(invalidPath, Problems.Sync.SyncError.FILE_NAME_NOT_ALLOWED);
                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_FILENAME_NOT_ALLOWED_ON_CILENT, String.Format("Filename is not allowed on Windows: it will not be synced to the server: {0}{1}", Environment.NewLine, match.Groups[0]));
                }
            }
        }
    }
}
