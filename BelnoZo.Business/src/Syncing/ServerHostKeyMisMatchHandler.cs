/*
 * On the exact line "WARNING - POTENTIAL SECURITY BREACH!", logs a host-key mismatch report and
 * tells the callback that access is not possible.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ServerHostKeyMisMatchHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                return pInfo.Equals("WARNING - POTENTIAL SECURITY BREACH!");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.SERVER_HOSTKEY_MISMATCH, "Potential man-in-the-middle or spoofing attack!!" +
                    Environment.NewLine + "Unison reported 'WARNING - POTENTIAL SECURITY BREACH!");
                // The report is logged before the access failure is signalled.
                pHandlerCallback.onNoAccess();
            }
        }
    }
}
