using System.Threading;

namespace DaldeNor
{
    /// <summary>
    /// Cancel using token.
    /// </summary>
    public interface ICancellableByToken : ICancellable
    {
        /// <summary>
        /// Gets a value indicating whether 
        /// token was cancelled.
        /// </summary>
        bool IsTokeCancelled { get; }

        /// <summary>
        /// Gets the token.
        /// </summary>
        CancellationToken GetToken();

        /// <summary>
        /// Resets the object.
        /// </summary>
        void Reset();

        /// <summary>
        /// Throws OperationCanceledException if cancelled.
        /// </summary>
        void ThrowWhenCancelled();
    }
}
