namespace IO.filesystem.Watcher
{
    using IO.Path;
    using System;

    public static class FilesystemWatcherFactory
    {
        /// <summary>
        /// Null until Set is called; Get fails before that.
        /// </summary>
        private static Type FSType;

        /// <summary>
        /// Sets the specified type from witch the phisical fileSystemwatcher must be created.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void Set<T>() where T : IFilesystemWatcher
        {
            FSType = typeof(T);
        }

        /// <summary>
        /// Gets the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="rootPath">The root path.</param>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        public static IFilesystemWatcher Get(string name, IPath rootPath, int buffer)
        {
            // The chosen type needs a public constructor taking (string, IPath, int, rootless
            // path), or creation fails at run time.
            return (IFilesystemWatcher)Activator.CreateInstance(FSType, name, rootPath, buffer, GlobalPathFactory.GetRootless());
        }
    }
}
