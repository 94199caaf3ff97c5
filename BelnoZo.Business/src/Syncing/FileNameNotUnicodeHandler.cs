/*
 * Handles a file whose name is reported as not encoded in Unicode. The file is recorded as a
 * failed path with FILE_NAME_NOT_ALLOWED, then the whole matched message is logged.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class FileNameNotUnicodeHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The ".*" skips any explanation after the first sentence. The file name is
                    // the quoted text inside "(File '...')", and it is taken without trimming.
                    return @"The file name is not encoded in Unicode.*\(File '(.*)'\)";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2) {
                    String invalidPath = match.Groups[1].Value;

                    pHandlerCallback.addFailedPath(invalidPath, Problems.Sync.SyncError.FILE_NAME_NOT_ALLOWED);
                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_FILENAME_NOT_UTF_8, 
                        String.Format("Filename is not encoded in Unicode: it will not be synced to the server: {0}{1}", Environment.NewLine, match.Groups[0]));
                }
            }
        }
    }
}
