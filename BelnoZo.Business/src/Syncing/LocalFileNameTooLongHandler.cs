/*
 * Handles a local name that is too long, reported through its ".unison.tmp" temporary name. The
 * name is extracted and its last 46 characters are dropped, then it is logged and recorded as
 * failed with FILE_NAME_TOO_LONG.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class LocalFileNameTooLongHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // Group 1 is the last "#" or "unison" followed by any character, and the
                    // unescaped dot matches any character. Group 2 is the text between it and
                    // ".unison.tmp)]", which must end the line.
                    return @"^File name too long .*(#|unison.)(.*)\.unison\.tmp\)\]$";
                }
            }
            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match m)
            {
                if (m.Groups.Count == 3) {
                    String longFileName = m.Groups[2].Value.Trim();
                    longFileName = longFileName.Remove(longFileName.Length - 46);

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.LOCAL_FILE_NAME_TOO_LONG,
                        "Local FileName too long: " + longFileName + Environment.NewLine +
                        "(unison limit = 255 chars)");
                    pHandlerCallback.addFailedPath(longFileName, Problems.Sync.SyncError.FILE_NAME_TOO_LONG);
                }
            }
        }
    }
}
