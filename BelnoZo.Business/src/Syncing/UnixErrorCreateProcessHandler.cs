/*
 * An uncaught Unix_error 20 from create_process triggers a request for a new full sync. The
 * captured argument is only checked for presence, not read.
 */
using System.Text.RegularExpressions;
using BelnoZo.Utility;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class UnixErrorCreateProcessHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // In a verbatim string, doubled quotes are literal quotes. The whole line must
                    // match from start to end.
                    return @"^Uncaught exception Unix.Unix_error\(20, ""create_process"", ""(.*)""\)$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2)
                {
                    pHandlerCallback.requestNewFullSync();
                }
            }
        }
    }
}
