using System.Globalization;

namespace Utilities
{
    /// <summary>
    /// These methods return format patterns, not formatted dates. They read CurrentCulture, which
    /// is per thread, so the result depends on the culture of the calling thread.
    /// </summary>
    public static class DateTimeFormatter
    {
        /// <summary>
        /// Reads the Current Windows User's CurrentCulture, and returns the short date and time string. E.G. 10/10/2012 3:34 PM
        /// </summary>
        /// <returns></returns>
        public static string GetShortDateTimeFormatFromCurrentWindowsUser()
        {
            CultureInfo cult = CultureInfo.CurrentCulture;
            string shortDatePattern = cult.DateTimeFormat.ShortDatePattern;
            string shortTimePattern = cult.DateTimeFormat.ShortTimePattern;
            // The date and time patterns are joined with a single space, for example "M/d/yyyy
            // h:mm tt".
            string ret = shortDatePattern + " " + shortTimePattern;

            return ret;
        }

        /// <summary>
        /// Reads the Current Windows User's CurrentCulture, and returns the short date string. E.G. 10/10/2012
        /// </summary>
        /// <returns></returns>
        public static string GetShortDateFormatFromCurrentWindowsUser()
        {
            CultureInfo cult = CultureInfo.CurrentCulture;
            string shortDatePattern = cult.DateTimeFormat.ShortDatePattern;

            return shortDatePattern;
        }

        /// <summary>
        /// Reads the Current Windows User's CurrentCulture, and returns the short date and LONG time string. E.G. 10/10/2012 3:34:54 PM
        /// </summary>
        /// <returns></returns>
        public static string GetShortDateLongTimeFormatFromCurrentWindowsUser()
        {
            CultureInfo cult = CultureInfo.CurrentCulture;
            string shortDatePattern = cult.DateTimeFormat.ShortDatePattern;
            string longTimePattern = cult.DateTimeFormat.LongTimePattern;
            string ret = shortDatePattern + " " + longTimePattern;

            return ret;
        }
    }
}
