/*
 * Wraps a replica file-system watcher whose concrete watcher comes from an injected factory. The
 * GetWatcher override logs the workspace name, then hands the name, root path and buffer to that
 * factory. Dispose runs the base cleanup at most once per instance.
 */
using IO.Path;
using Logging;
using SyncLib.Client.Replica;
using SyncLib.FilesystemChanges;
using IO.filesystem.Watcher;

namespace BelnoZo.Business.ReplicaWatcher
{
    public class DashboardFileSystemWatcherWrapper : FileSystemWatcherWrapper
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(DashboardFileSystemWatcherWrapper));

        private bool disposed;

        /// <summary>
        /// Passes false to mark a finalizer-driven cleanup rather than an explicit Dispose call.
        /// </summary>
        ~DashboardFileSystemWatcherWrapper()
		{
			Dispose(false);
		}
        
        /// <summary>
        /// False while the inherited watcher field is null.
        /// </summary>
        public bool IsValid => _watcher != null;

        private readonly IFilesystemWatcherFactory filesystemWatcherFactory;

        public DashboardFileSystemWatcherWrapper(IFilesystemWatcherFactory factory, IClientLocalReplica pLocalReplica, double pDelayInSeconds) : base(pLocalReplica, pDelayInSeconds)
        {
            filesystemWatcherFactory = factory;
        }

        public DashboardFileSystemWatcherWrapper(IFilesystemWatcherFactory fswFactory, IClientLocalReplica pLocalReplica, double pDelayInSeconds, int pBuffer) : base(pLocalReplica, pDelayInSeconds,
            pBuffer)
        {
            filesystemWatcherFactory = fswFactory;
        }

        protected override IFilesystemWatcher GetWatcher(string name, IPath rootPath, int buffer)
        {
            log.Info("Creating ReplicaWatcher for workspace " + name + " on Platform: " );
            return filesystemWatcherFactory.Create( name, rootPath, buffer );    
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Set before calling base, so a repeated call, such as from the finalizer, returns
            // early even if the base cleanup throws.
            disposed = true;
            
            base.Dispose(disposing);
        }
    }
}
