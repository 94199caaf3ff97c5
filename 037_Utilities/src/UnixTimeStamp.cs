using System;

namespace Utilities
{
    /// <summary>
    /// Written from its callers (Table, 065): seconds since 1970-01-01 UTC, the time stamps the database
    /// and the server use.
    /// </summary>
    public static class UnixTimeStamp
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static double DateTimeToUnixTime(DateTime pDateTime)
        {
            return Math.Floor((pDateTime.ToUniversalTime() - Epoch).TotalSeconds);
        }

        public static DateTime UnixTimeToDateTime(double pUnixTime)
        {
            return Epoch.AddSeconds(pUnixTime).ToLocalTime();
        }
    }
}
