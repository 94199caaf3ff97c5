namespace Sync.Utilities
{
    /// <summary>
    /// Settings describing how cached values are returned and saved.
    /// </summary>
    public struct BraberiaCacheDesc
    {
        /// <summary>
        /// Controls whether cached values are returned as copies rather than shared instances.
        /// </summary>
        public bool ReturnCopies;
        public bool SaveChangedExplicit;
    }
}
