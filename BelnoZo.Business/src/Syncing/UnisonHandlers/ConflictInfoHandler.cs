/*
 * Reads Unison's conflict lines, where neither side can be propagated, into conflict entries.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class ConflictInfoHandler : RegexHandler
    {
        /// <summary>
        /// Each side's status is a fixed 8-character column around `&lt;-?-&gt;`, followed by three
        /// spaces and the path. For example, `changed  &lt;-?-&gt; changed    docs/a.txt` gives
        /// left `changed`, right `changed` and source `docs/a.txt`.
        /// </summary>
        protected override string Pattern => @"(.{8}) <-\?-> (.{8})   (.*)";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            if (match.Groups.Count == 4)
            {
                string source = match.Groups[3].Value.TrimEnd();
                string left = match.Groups[1].Value.Trim();
                string right = match.Groups[2].Value.Trim();
                pHandlerCallback.addConflictPath(source, left, right);
            }
        }
    }
}
