/*
 * Turns Unison's message about a path that differs only in letter case into a failed-path entry
 * marked `AMBIGUOUS_FILE_NAME`.
 */
using System.Text.RegularExpressions;
using Problems.Sync;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class AmbiguousFileNameHandler : RegexHandler
    {
        protected override string Pattern =>
            @"The path (.*) is ambiguous at filename (.*) \(i.e., the name of this path is the same, modulo capitalization, as another path in a case-sensitive filesystem, and you are synchronizing this filesystem with a case-insensitive filesystem.";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            // Group 1 holds the path and group 2 the clashing file name. Only the path is
            // reported.
            if (match.Groups.Count == 3)
            {
                var sPath = match.Groups[1].Value;
                pHandlerCallback.addFailedPath(sPath, SyncError.AMBIGUOUS_FILE_NAME);
            }
        }
    }
}
