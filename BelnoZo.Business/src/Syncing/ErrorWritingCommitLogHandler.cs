/*
 * When a line contains the commit-log write failure, logs it as an error report. No failed path,
 * retry or archive removal is requested.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ErrorWritingCommitLogHandler : Handler
        {

            protected override bool match(string pInfo)
            {
                return pInfo.Contains("Failed: Error in writing commit log:");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_COMMIT_LOG_ERROR, "Unison reported Failed to write commit log (DANGER.README)");
            }
        }
    }
}
