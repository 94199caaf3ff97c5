using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// The remaining sync time as the dashboards of both toolkits show it (097, 015; written for the build from
    /// those callers: the tree has none).
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The two largest non-zero units with the localized unit names, e.g. "2 hours 5 minutes"; a span under
        /// one second gives "0 seconds".
        /// </summary>
        public static string GetReadableTimespan(this TimeSpan pTimeSpan)
        {
            var lstParts = new List<string>();
            AddPart(lstParts, pTimeSpan.Days, LocalizedStrings.ETA_Day, LocalizedStrings.ETA_Days);
            AddPart(lstParts, pTimeSpan.Hours, LocalizedStrings.ETA_Hour, LocalizedStrings.ETA_Hours);
            AddPart(lstParts, pTimeSpan.Minutes, LocalizedStrings.ETA_Minute, LocalizedStrings.ETA_Minutes);
            AddPart(lstParts, pTimeSpan.Seconds, LocalizedStrings.ETA_Second, LocalizedStrings.ETA_Seconds);
            if (lstParts.Count == 0)
                return "0 " + LocalizedStrings.ETA_Seconds;
            return string.Join(" ", lstParts.GetRange(0, Math.Min(2, lstParts.Count)));
        }

        private static void AddPart(List<string> pParts, int pCount, string pOne, string pMany)
        {
            if (pCount != 0)
                pParts.Add(pCount + " " + (pCount == 1 ? pOne : pMany));
        }
    }
}
