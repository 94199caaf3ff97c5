using System;

namespace DaldeNor
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC, as the databases and the servers store dates. Written from its
    /// callers (DB.Client contexts, Sync.Node, BelnoZo.Business): a date of any kind goes in, local
    /// time comes out.
    /// </summary>
    public static class UnixTimeStamp
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static double DateTimeToUnixTime(this DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        public static DateTime UnixTimeToDateTime(double unixTime)
        {
            return Epoch.AddSeconds(unixTime).ToLocalTime();
        }
    }
}
