using System;

namespace Utilities
{
    /// <summary>
    /// Written from its callers (Table, 064/065, some as Utilities.UnixTimeStamp): DaldeNor's Unix time stamps
    /// (seconds since 1970-01-01 UTC) under the name they use.
    /// </summary>
    public static class UnixTimeStamp
    {
        public static double DateTimeToUnixTime(DateTime pDateTime) => DaldeNor.UnixTimeStamp.DateTimeToUnixTime(pDateTime);

        public static DateTime UnixTimeToDateTime(double pUnixTime) => DaldeNor.UnixTimeStamp.UnixTimeToDateTime(pUnixTime);
    }
}
