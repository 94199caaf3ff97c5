/*
 * Adapts the static FilesystemWatcherFactory.Get to the IFilesystemWatcherFactory interface,
 * passing the workspace name, root path and buffer through unchanged.
 */
using IO.filesystem.Watcher;
using IO.Path;

namespace BelnoZo.Presentation.Factory
{
    public class DashboardFilesystemWatcherFactory : IFilesystemWatcherFactory
    {
        public IFilesystemWatcher Create(string workspaceName, IPath rootPath, int buffer)
        {
            return FilesystemWatcherFactory.Get(workspaceName, rootPath, buffer);
        }
    }
}
