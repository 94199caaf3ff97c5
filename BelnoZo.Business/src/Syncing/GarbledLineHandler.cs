/*
 * Logs the exact line "Garbled line (no '='):" as a garbled-line error report. Nothing else is
 * requested, because the report text states that the profile is regenerated on every sync.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class GarbledLineHandler : Handler
        {

            protected override bool match(string pInfo)
            {
                return pInfo.Equals("Garbled line (no '='):");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_GARBLED_LINE, "Garbled Line error: archive/default.prf is corrupt. It is regenerated on every Sync, so this should auto-resolve itself.");
            }
        }
    }
}
