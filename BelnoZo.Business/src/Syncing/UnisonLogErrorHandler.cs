/*
 * The exact line "Error in getLogch:" is logged as an error report that points at the permissions
 * of unison.log, and no other action is taken.
 */
using System;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class UnisonLogErrorHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                return pInfo.Equals("Error in getLogch:");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_ERROR_IN_GET_LOGCH, "There is an issue with the unison.log file. Check the permissions for this file. It needs to be writable by DorneVio.");
            }
        }
    }
}
