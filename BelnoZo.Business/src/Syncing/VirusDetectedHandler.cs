/*
 * Handles "Virus detected in path: [<path>]". The trimmed path is recorded as failed with a virus
 * error, and a virus report is logged.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class VirusDetectedHandler : RegexHandler
        {
            protected override string Pattern
            {
                get
                {
                    // The greedy capture ends at the last "]" on the line, so any brackets inside
                    // the path stay in it.
                    return @"Virus detected in path: \[(.*)\]";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if(match.Groups.Count == 2)
                {
                    var path = match.Groups[1].Value.Trim();
                    pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.VIRUS);
                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.VIRUS_DETECTED, "Unison found a virus infected file. The file will be placed in quarantine server and client side.");
                }
            }
        }
    }
}
