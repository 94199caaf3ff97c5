/*
 * Handles a sync output line that ends in "Quota Exceeded". For such a line, match returns true
 * and execute calls three callbacks in order: it logs an error report, raises the
 * DiskQuotaExceeded error code and then calls onQuotaExceeded.
 */
using System;
using BelnoZo.Business.IgnoreFiles;
using SyncLib.Client.Replica.FileInfo;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class DiskQuotaExceededHandler : Handler
        {
            /// <summary>
            /// The suffix test is case-sensitive, so the same words in other casing, or followed by
            /// more text, do not match.
            /// </summary>
            protected override bool match(string pInfo)
            {
                return pInfo.EndsWith("Quota Exceeded");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.DISK_QUOTUM_EXCEEDED,
                    "Quota exceeded.");
                pHandlerCallback.onError(ErrorCode.DiskQuotaExceeded);
                pHandlerCallback.onQuotaExceeded();
            }
        }
    }
}
