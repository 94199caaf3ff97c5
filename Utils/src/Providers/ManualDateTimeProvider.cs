/*
 * Returns whatever time was last assigned, or default(DateTime) before the first assignment.
 */
using System;

namespace Utils.Providers
{
    public class ManualDateTimeProvider : IDateTimeProvider
    {
        public DateTime Now { get; set; }
    }
}
