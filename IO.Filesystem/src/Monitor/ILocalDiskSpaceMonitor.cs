namespace IO.filesystem.Monitor
{
    using IO.filesystem.Watcher;
    using System;

    /// <summary>
    /// Tracks free disk space for named locations and reports when each one crosses the threshold.
    /// </summary>
    public interface ILocalDiskSpaceMonitor
    {
        /// <summary>
        /// Occurs when [local disk space changed].
        /// </summary>
        event EventHandler<LocalDiskSpaceChangedEventArgs> LocalDiskSpaceChanged;

        /// <summary>
        /// Starts the monitoring.
        /// </summary>
        void StartMonitoring(string name, string dataPath, IFilesystemWatcher filesystemWatcher);

        /// <summary>
        /// Stops the monitoring.
        /// </summary>
        void StopMonitoring(string name);

        /// <summary>
        /// Checks this instance.
        /// </summary>
        void Check();

        /// <summary>
        /// Determines whether [is threshold reached] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        bool IsThresholdReached(string name);

        /// <summary>
        /// Updates the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        void UpdateSettings(LocalDiskSpaceSettings settings);
    }
}
