/*
 * Reads the remote side of a conflict description and passes the size and modification text to
 * updateConflictWithRemoteDetails.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class RemoteDetailsConflictInfoHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The first word must not begin with "local", so the local-side lines parsed
                    // by LocalDetailsConflictInfoHandler are excluded here.
                    return @"^\b(?!local)\w+\b.*[ \t]*:.*modified on(.*)size ([0-9]+).*";
                }
            }
            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 3) {
                    String lastModified = match.Groups[1].Value.Trim();
                    // There is no try here, so a size too large for Int64 makes Int64.Parse throw
                    // out of this method.
                    Int64 size = Int64.Parse(match.Groups[2].Value.Trim());

                    pHandlerCallback.updateConflictWithRemoteDetails(size, lastModified);
                }
            }
        }
    }
}
