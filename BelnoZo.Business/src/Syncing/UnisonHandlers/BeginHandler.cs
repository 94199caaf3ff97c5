/*
 * Reads Unison's `[BGN]` lines and tells the callback which file a copy, update or delete is
 * starting on.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class BeginHandler : RegexHandler
    {
        private const string REGEXCOPYING = @"Copying (.*) from (.*) to (.*)";
        private const string REGEXUPDATING = @"Updating (.*) from (.*) to (.*)";
        private const string REGEXDELETE = @"Deleting (.*) from (.*)";

        protected override string Pattern => @"\[BGN\] (.*)";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            var all = match.Groups[1].Value;
            // The delete form is tested first, then copy, then update. Text after `[BGN]` that
            // matches none of them is ignored. For example, `Deleting docs/a.txt from //host/root`
            // calls `BeginFile("docs/a.txt", Delete)`.
            if (Regex.IsMatch(all, REGEXDELETE))
            {
                var matchDeleted = Regex.Match(all, REGEXDELETE);
                pHandlerCallback.BeginFile(matchDeleted.Groups[1].Value, BeginType.Delete);
            }
            else if (Regex.IsMatch(all, REGEXCOPYING))
            {
                var matchCopied = Regex.Match(all, REGEXCOPYING);
                pHandlerCallback.BeginFile(matchCopied.Groups[1].Value, BeginType.Copy);
            }
            else if (Regex.IsMatch(all, REGEXUPDATING))
            {
                var matchesUpdated = Regex.Match(all, REGEXUPDATING);
                pHandlerCallback.BeginFile(matchesUpdated.Groups[1].Value, BeginType.Update);
            }
        }
    }
}
