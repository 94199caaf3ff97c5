/*
 * Handles "<path>: No such file or directory" lines. The path before the colon is logged and
 * recorded as failed, and both the log code and the error are chosen by the length of the path.
 */
using System;
using System.Text.RegularExpressions;
using BelnoZo.Utility;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class NoSuchFileOrDirectoryHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The pattern is unanchored and greedy, so any text before the path on the
                    // line becomes part of the capture, up to the last occurrence of the suffix.
                    return @"(.*): No such file or directory";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match m)
            {
                if (m.Groups.Count == 2)
                {
                    String filePath = m.Groups[1].Value.Trim();

                    // A path counts as too long only above 255 characters. A 256-character path
                    // gets UNISON_NO_SUCH_FILE_OR_DIRECTORY and FILE_NAME_TOO_LONG, while a
                    // 255-character path gets UNISON_NO_SUCH_FILE and GENERIC_ERROR.
                    if (filePath.Length > 255)
                    {
                        pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_NO_SUCH_FILE_OR_DIRECTORY, 
                            string.Format("Unison reported 'No such file or directory'. In this case the following path is too long: \"{0}\"", filePath));
                        pHandlerCallback.addFailedPath(filePath, Problems.Sync.SyncError.FILE_NAME_TOO_LONG);
                    }
                    else
                    {
                        pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_NO_SUCH_FILE,
                            string.Format("Unison reported 'No such file or directory' on the following path: \"{0}\"", filePath));
                        pHandlerCallback.addFailedPath(filePath, Problems.Sync.SyncError.GENERIC_ERROR);
                    }
                }
            }
        }
    }
}
