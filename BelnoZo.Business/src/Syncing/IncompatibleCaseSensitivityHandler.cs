/*
 * When a line contains the fatal warning about incompatible case sensitivity, logs it as an
 * incompatible archive and asks the callback to remove the archives.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class IncompatibleCaseSensitivityHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                return pInfo.Contains("Fatal error: Warning: incompatible case sensitivity settings.");
            }

            /// <summary>
            /// pInfo is not read here, and the report text is fixed, so the original line is not
            /// included in it.
            /// </summary>
            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo = "")
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.INCOMPATIBLE_ARCHIVE, "Unison reported that there were incompatible case senstivity settings, most likely, this because of Unicode: removing archives on both machines...");
                pHandlerCallback.requestArchiveRemoval();
            }
        }
    }
}
