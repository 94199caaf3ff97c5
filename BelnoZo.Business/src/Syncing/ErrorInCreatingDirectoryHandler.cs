/*
 * Handles a failed mkdir that is reported as "No such file or directory". The directory inside
 * mkdir(...) is logged with a hint about name length, then recorded as a failed path whose error
 * depends on how long the name is.
 */
using BelnoZo.Utility;
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ErrorInCreatingDirectoryHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The capture is greedy, so if the line holds several ")]" it runs to the last
                    // one.
                    return @"No such file or directory \[mkdir\((.*)\)\]";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match m)
            {
                if (m.Groups.Count == 2)
                {
                    String directoryName = m.Groups[1].Value.Trim();

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.ERROR_IN_DIRECTORY_CREATION,
                        "Error in creating directory: " + directoryName + Environment.NewLine +
                        "Check (server) filename length (unison limit = 255 chars)");

                    // A name counts as too long only above 256 characters. A 300-character
                    // directory gets FILE_NAME_TOO_LONG, while one of exactly 256 falls to
                    // GENERIC_ERROR.
                    if (directoryName.Length > 256)
                    {
                        pHandlerCallback.addFailedPath(directoryName, Problems.Sync.SyncError.FILE_NAME_TOO_LONG);
                    }
                    else
                    {
                        pHandlerCallback.addFailedPath(directoryName, Problems.Sync.SyncError.GENERIC_ERROR);
                    }
                }
            }
        }
    }
}
