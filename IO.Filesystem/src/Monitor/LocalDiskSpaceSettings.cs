namespace IO.filesystem.Monitor
{
    /// <summary>
    /// A value type, so changes reach a monitor only through UpdateSettings.
    /// </summary>
    public struct LocalDiskSpaceSettings
    {
        /// <summary>
        /// Gets or sets the elapes in minutes.
        /// </summary>
        /// <value>
        /// The elapes in minutes.
        /// </value>
        public double ElapesInMinutes;

        /// <summary>
        /// Gets or sets the local disk space threshold percentage.
        /// </summary>
        /// <value>
        /// The local disk space threshold percentage.
        /// </value>
        public double LocalDiskSpaceThresholdPercentage;
    }
}
