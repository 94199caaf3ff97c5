using System;

namespace DaldeNor
{
    /// <summary>
    /// An interface for type that cancels operation with performance.
    /// </summary>
    public interface ICriticalCancelation : ICancellable
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// Gets the name of cancelation.
        /// </summary>
        string Name { get; }
    }
}
