using System;
using IO.filesystem.Monitor;
using IO.filesystem.Watcher;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (017/056 start, 068 WorkspaceTask, DashboardApiTask): the one place the program
    /// reaches the platform's disk space monitor (Windows or macOS, given at start through Initialize). It watches
    /// the disk of each workspace's data and raises LocalDiskSpaceChanged when a disk crosses the threshold.
    /// Subscribers may come before the monitor does.
    /// </summary>
    public class LocalDiskSpaceMonitorManager
    {
        private ILocalDiskSpaceMonitor _monitor;

        // Made through Singleton<T>, which calls a non-public constructor.
        private LocalDiskSpaceMonitorManager() { }

        public event EventHandler<LocalDiskSpaceChangedEventArgs> LocalDiskSpaceChanged;

        public void Initialize(ILocalDiskSpaceMonitor pMonitor)
        {
            if (_monitor != null)
                _monitor.LocalDiskSpaceChanged -= onChanged;
            _monitor = pMonitor;
            _monitor.LocalDiskSpaceChanged += onChanged;
        }

        private void onChanged(object sender, LocalDiskSpaceChangedEventArgs e) => LocalDiskSpaceChanged?.Invoke(this, e);

        private ILocalDiskSpaceMonitor Monitor => _monitor ?? throw new InvalidOperationException("The local disk space monitor was not initialized");

        public void StartMonitoring(string pName, string pDataPath, IFilesystemWatcher pFilesystemWatcher) => Monitor.StartMonitoring(pName, pDataPath, pFilesystemWatcher);

        public void StopMonitoring(string pName) => _monitor?.StopMonitoring(pName);

        public void Check() => _monitor?.Check();

        public bool IsThresholdReached(string pName) => _monitor != null && _monitor.IsThresholdReached(pName);

        public void UpdateSettings(LocalDiskSpaceSettings pSettings) => Monitor.UpdateSettings(pSettings);
    }
}
