// Written from its callers 083 SyncClient and 065: one text with every exception inside an AggregateException.
using System;
using System.Linq;

namespace DaldeNor
{
    public static class AggregateExceptionExtensions
    {
        public static string LogFlatten(this AggregateException pException)
        {
            return string.Join(Environment.NewLine, pException.Flatten().InnerExceptions
                .Select(e => e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace));
        }
    }
}
