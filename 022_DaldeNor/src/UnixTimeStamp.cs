// Written from its callers (012, 060, 035, 037, 065, 024, 064): converts between DateTime and Unix seconds.
using System;

namespace DaldeNor
{
    public static class UnixTimeStamp
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Whole seconds since 1970-01-01 UTC; a local or unspecified time is taken as local time.</summary>
        public static long DateTimeToUnixTime(DateTime pDateTime)
        {
            return (long)Math.Floor((pDateTime.ToUniversalTime() - Epoch).TotalSeconds);
        }

        /// <summary>The UTC time of the given Unix seconds.</summary>
        public static DateTime UnixTimeToDateTime(double pUnixTime)
        {
            return Epoch.AddSeconds(pUnixTime);
        }
    }
}
