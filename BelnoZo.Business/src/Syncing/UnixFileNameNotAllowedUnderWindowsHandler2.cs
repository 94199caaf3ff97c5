/*
 * Matches any line that says a Unix file name is not allowed under Windows, and takes no action
 * for it.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class UnixFileNameNotAllowedUnderWindowsHandler2 : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @".*The name of this Unix file is not allowed under Windows.*";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
            }
        }
    }
}
