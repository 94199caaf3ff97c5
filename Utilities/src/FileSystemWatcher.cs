using System;
using Utilities.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Written from its caller (065 MacReplicaWatcherWrapper): each instance watches through its own platform
    /// IFileSystemWatcher (054 Utilities.MacOS.FileSystemWatcher), made by the plugin factory the facades use.
    /// </summary>
    public class FileSystemWatcher : IFileSystemWatcher
    {
        private readonly IFileSystemWatcher _objWatcher = global::Utils.UtilitiesPluginFactory<IFileSystemWatcher>.create();

        public event EventHandler error { add { _objWatcher.error += value; } remove { _objWatcher.error -= value; } }

        public event FilesChangedEventHandler filesChanged { add { _objWatcher.filesChanged += value; } remove { _objWatcher.filesChanged -= value; } }

        public bool init(string pWatchPath, int pDelay) => _objWatcher.init(pWatchPath, pDelay);

        public void Flush() => _objWatcher.Flush();

        public void Dispose() => _objWatcher.Dispose();
    }
}
