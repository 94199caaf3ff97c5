using System.Collections.Concurrent;
using IO.filesystem.Watcher;
using SyncLib.Client.Replica;
using SyncLib.FilesystemChanges;

namespace BelnoZo.Business.ReplicaWatcher
{
    /// <summary>
    /// Written from its callers (ReplicaWrapper, 068 WorkspaceTask/Syncer/DashboardApiTask): one file system watcher
    /// per workspace (059's DashboardFileSystemWatcherWrapper over the platform's watcher factory), kept by
    /// workspace name until the workspace's replica is closed.
    /// </summary>
    public static class ReplicaWatcherFactory
    {
        private static readonly ConcurrentDictionary<string, IFileSystemWatcherWrapper> _watchers = new ConcurrentDictionary<string, IFileSystemWatcherWrapper>();

        /// <summary>The watcher of the replica's workspace: changes are reported pDelayInSeconds after they settle.</summary>
        public static IFileSystemWatcherWrapper create(IFilesystemWatcherFactory pFactory, IClientLocalReplica pReplica, double pDelayInSeconds, int pBuffer)
        {
            // Initialized here (it gets its platform watcher and stored changes): ReplicaWrapper only starts it.
            return _watchers.GetOrAdd(pReplica.WorkspaceName, name =>
            {
                var watcher = new DashboardFileSystemWatcherWrapper(pFactory, pReplica, pDelayInSeconds, pBuffer);
                watcher.Initialize();
                return watcher;
            });
        }

        /// <summary>The workspace's watcher, or null when it has none.</summary>
        public static IFileSystemWatcherWrapper getByWorkspace(string pWorkspaceName)
        {
            return pWorkspaceName != null && _watchers.TryGetValue(pWorkspaceName, out IFileSystemWatcherWrapper watcher) ? watcher : null;
        }

        /// <summary>Stops and drops the workspace's watcher.</summary>
        public static void removeByWorkspace(string pWorkspaceName)
        {
            if (pWorkspaceName != null && _watchers.TryRemove(pWorkspaceName, out IFileSystemWatcherWrapper watcher))
                watcher.Dispose();
        }
    }
}
