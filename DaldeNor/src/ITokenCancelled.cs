using System.Threading;

namespace DaldeNor
{
    /// <summary>
    /// Interface that supports cancellingg functionality using token.
    /// </summary>
    public interface ITokenCancelled
    {
        /// <summary>
        /// The token comes from the caller, so the implementer does not create or own its source.
        /// </summary>
        void SetToken(CancellationToken token);

        bool IsCancelled { get; }

        void ThrowWhenCancelled();
    }
}
