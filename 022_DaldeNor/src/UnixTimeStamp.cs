using System;

namespace DaldeNor
{
    /// <summary>
    /// Converts between DateTime and Unix time in seconds (written from its users: 035 ClientRoamingContext and
    /// ClientLocalContext, 012 LocalFileNode, 024, 037, 060, 064, 065; no copy of it was in the tree).
    /// </summary>
    public static class UnixTimeStamp
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Seconds since 1970-01-01 UTC; a Local or Unspecified time is taken as local time.</summary>
        public static double DateTimeToUnixTime(DateTime pDateTime)
        {
            return (pDateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>The local time of the given seconds since 1970-01-01 UTC.</summary>
        public static DateTime UnixTimeToDateTime(double pUnixTime)
        {
            return Epoch.AddSeconds(pUnixTime).ToLocalTime();
        }
    }
}
