namespace IO.filesystem.Watcher
{
    using IO.Path;

    /// <summary>
    /// Instance-based counterpart of the static FilesystemWatcherFactory.Get, with the same
    /// arguments.
    /// </summary>
    public interface IFilesystemWatcherFactory
    {
        /// <summary>
        /// Creates the specified workspace name.
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <param name="rootPath">The root path.</param>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        IFilesystemWatcher Create(string workspaceName, IPath rootPath, int buffer);
    }
}
