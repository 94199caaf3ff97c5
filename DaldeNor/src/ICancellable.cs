using System;
using System.Threading.Tasks;
using DaldeNor;

namespace DaldeNor
{
    /// <summary>
    /// Interface marker for comand interface
    /// to cancel.
    /// </summary>
    public interface ICancellable : IDisposable
    {
        /// <summary>
        /// Gets current state of cancellation.
        /// </summary>
        CanellationState Status { get; }

        /// <summary>
        /// Cancels
        /// </summary>
        void Cancel(CancellationInfo info);

        /// <summary>
        /// The shown implementations run Cancel on the thread pool, so the caller isn't blocked by
        /// the confirmation wait.
        /// </summary>
        Task CancelAsync(CancellationInfo info);

        /// <summary>
        /// Occurs before cancelling.
        /// </summary>
        event EventHandler Canceling;

        /// <summary>
        /// Occurs after cancelling
        /// </summary>
        event EventHandler Cancelled;

        /// <summary>
        /// Gets a value indicating whether the task was actually canceled.
        /// </summary>
        bool IsCancelled { get; }
    }
}
