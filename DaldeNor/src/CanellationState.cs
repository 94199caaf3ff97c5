namespace DaldeNor
{
    /// <summary>
    /// Enumerated values that indicates the state of cancellation.
    /// </summary>
    public enum CanellationState
    {
        /// <summary>
        /// Zero is the default, so a new instance reports Running.
        /// </summary>
        Running = 0,
        Cancelling = 1,
        Cancelled = 2,
        // Added: what 007 ReplicaComparer checks for "no cancel under way".
        None = Running,
        // Added: what 057 FileSystemWatcherWrapper checks for the same state.
        NotCanceled = Running,
    }
}
