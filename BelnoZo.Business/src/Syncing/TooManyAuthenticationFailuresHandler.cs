/*
 * A line reporting too many authentication failures is passed to the callback as no access, and
 * nothing is logged here.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class TooManyAuthenticationFailuresHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                return pInfo.Contains("Too many authentication failures for ");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onNoAccess();
            }
        }
    }
}
