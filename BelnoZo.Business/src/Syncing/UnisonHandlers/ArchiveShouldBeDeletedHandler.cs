/*
 * When Unison says an archive should be deleted, this requests archive removal.
 */
using System.Text.RegularExpressions;
using ErrorHandling;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class ArchiveShouldBeDeletedHandler : RegexHandler
    {
        protected override string Pattern
        {
            get { return @"Archive (ar[0-9a-f]+) on host (.*) should be DELETED"; }
        }

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            // The archive name, which is `ar` followed by hex digits, and the host are captured,
            // but neither value is used.
            if (match.Groups.Count == 3)
            {
                pHandlerCallback.requestArchiveRemoval();
            }
        }
    }
}
