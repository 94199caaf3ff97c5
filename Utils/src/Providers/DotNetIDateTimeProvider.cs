/*
 * Returns the machine's local clock on every read; nothing is cached.
 */
using System;

namespace Utils.Providers
{
    public class DotNetIDateTimeProvider : IDateTimeProvider
    {
        public DateTime Now
        {
            get
            {
                return DateTime.Now;
            }
        }
    }
}
