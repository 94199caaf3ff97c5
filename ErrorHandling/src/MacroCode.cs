namespace ErrorHandling
{
    /// <summary>
    /// Written from its callers (065 legacy SyncJob): the report codes of the macro message groups, as log codes.
    /// </summary>
    public static class MacroCode
    {
        /// <summary>An exception (the 900 group).</summary>
        public const LogCode Message900 = LogCode.Exception;

        /// <summary>A syncing failure (the 3200 group).</summary>
        public const LogCode Message3200 = LogCode.Syncing;
    }

    /// <summary>
    /// Written from its callers (065 Setting, LocalSetting): the client's error codes by area.
    /// </summary>
    public static class ErrorCodes_Client
    {
        /// <summary>An internal failure with the stored data (database group).</summary>
        public const LogCode Data_Internal = LogCode.DataBase;
    }
}
