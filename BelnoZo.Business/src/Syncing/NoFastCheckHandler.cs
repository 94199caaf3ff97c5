/*
 * When a line contains the advice to run once with fastcheck, asks the callback for a sync without
 * the fast check.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class NoFastCheckHandler : Handler
        {
            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo = "")
            {
                pHandlerCallback.RequestNoFastCheckSync();
            }

            protected override bool match(string pInfo)
            {
                return pInfo.Contains("failed to detect it. Try running once with the fastcheck");
            }
        }
    }
}
