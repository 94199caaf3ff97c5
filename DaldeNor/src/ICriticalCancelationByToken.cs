namespace DaldeNor
{
    /// <summary>
    /// A critical cancellation that also hands out a cancellation token.
    /// </summary>
    public interface ICriticalCancelationByToken : ICriticalCancelation, ICancellableByToken
    {
    }
}
