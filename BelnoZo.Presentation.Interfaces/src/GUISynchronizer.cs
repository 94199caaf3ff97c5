namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// Picks which sync engine runs; only the middle value runs both engines to compare them.
    /// </summary>
    public enum GUISynchronizer
    {
        ForceLegacySync,

        /// <summary>
        /// Verifies the new sync engine against the legacy sync engine and counts any mismatches
        /// </summary>
        LegacySyncVerification,

        NewSyncEngine
    }
}
