/*
 * Handles "File name too long [lstat(...)]" at the start of a line. The name is logged as a remote
 * name too long for the local side, then passed to addRemotePathToLong.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class RemoteFileNameTooLongHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The capture is greedy, so it ends at the last ")]" on the line.
                    return @"^File name too long \[lstat\((.*)\)\]";
                }
            }
            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Success && match.Groups.Count == 2) {
                    String tooLongFileName = match.Groups[1].Value.Trim();

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.REMOTE_FILE_NAME_TOO_LONG,
                        "Remote FileName too long: " + tooLongFileName + Environment.NewLine +
                        "(local limit)");
                    pHandlerCallback.addRemotePathToLong(tooLongFileName);
                }
            }
        }
    }
}
