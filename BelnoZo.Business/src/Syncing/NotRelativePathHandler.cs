/*
 * An error saying a path is not a relative path triggers a request for a new full sync. The
 * captured path is not read.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class NotRelativePathHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"Error: The path (.*) is not a relative path";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                pHandlerCallback.requestNewFullSync();
            }
        }
    }
}
