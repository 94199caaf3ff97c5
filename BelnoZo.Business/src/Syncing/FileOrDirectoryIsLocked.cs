/*
 * Records the path shown in square brackets on a "File or directory is locked" line as failed with
 * FILE_OR_DIRECTORY_IS_LOCKED.
 */
using System;
using System.Text.RegularExpressions;
using BelnoZo.Utility;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class FileOrDirectoryIsLocked : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The leading ".*" is greedy, so when the line holds several bracketed parts,
                    // the last one before the suffix is captured.
                    return @".*\[(.*)\].* -- File or directory is locked";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2) {
                    String path = match.Groups[1].Value;
                    pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.FILE_OR_DIRECTORY_IS_LOCKED);
                }
            }
        }
    }
}
