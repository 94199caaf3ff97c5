/*
 * Handles the message that a file name in a path is not allowed under Windows. The path is
 * recorded as failed with FILE_NAME_NOT_ALLOWED, and the whole matched text is logged.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class FileNameNotAllowedUnderWindowsHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"The filename (.*) in path (.*) is not allowed under Windows";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 3) {

                    // Group 2 is the path, not the file name in group 1. Because group 1 is
                    // greedy, a name that itself contains " in path " moves the split to the last
                    // such occurrence.
                    String path = match.Groups[2].Value.Trim();


                    pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.FILE_NAME_NOT_ALLOWED);
                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_FILENAME_NOT_ALLOWED_UNDER_WINDOWS, String.Format("Filename is not allowed on Windows: it will not be synced to the server: {0}{1}", Environment.NewLine, match.Groups[0]));
                }
            }
        }
    }
}
