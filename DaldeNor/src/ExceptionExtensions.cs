// Written from its callers (007 EventOrderer, 065 NewSyncJob): whether an exception is, or wraps somewhere
// inside it (inner exceptions, all branches of an AggregateException), an exception of type T; the first found.
using System;

namespace DaldeNor
{
    public static class ExceptionExtensions
    {
        public static bool HasInnerExceptionOfType<T>(this Exception pException, out Exception pFound) where T : Exception
        {
            pFound = null;
            if (pException == null)
                return false;
            if (pException is T)
            {
                pFound = pException;
                return true;
            }
            if (pException is AggregateException aggregate)
            {
                foreach (Exception inner in aggregate.InnerExceptions)
                    if (inner.HasInnerExceptionOfType<T>(out pFound))
                        return true;
                return false;
            }
            return pException.InnerException.HasInnerExceptionOfType<T>(out pFound);
        }
    }
}
