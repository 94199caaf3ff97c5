/*
 * Consumes the exact line "Error in digesting file:" and takes no action for it.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ErrorInDigestingFileHandler : Handler
        {

            protected override bool match(string pInfo)
            {
                // This is exact, case-sensitive equality, so any extra text on the line prevents a
                // match.
                return pInfo.Equals("Error in digesting file:");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                //NOP: Warning anyway
            }
        }
    }
}
