using System;

namespace Utils.Providers
{
    /// <summary>
    /// Source of the current time, so code can be given a fixed clock.
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
    }
}
