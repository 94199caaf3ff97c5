/*
 * Watches one local replica's workspace and turns watcher activity into events for subscribers.
 * Initialize must run first: it opens the store of unhandled events, gets a concrete watcher from
 * the subclass, wraps it in a dispatcher, and wires both into this class's events. Start first
 * replays and clears the stored changes through PathsChanged, then starts the watcher. While the
 * object is cancelled, path changes from the dispatcher are written to the store instead of being
 * raised, so the next Start delivers them. Start, Pauze, Stop and Flush catch their own exceptions
 * and return false on failure, including when Initialize has not run.
 */
using ErrorHandling;
using IO.filesystem.Watcher;
using IO.Path;
using Logging;
using DaldeNor;
using SyncLib.Client.Replica;
using System;
using System.Linq;

namespace SyncLib.FilesystemChanges
{
    /// <summary>
    /// The boolean results of the lifecycle methods report success rather than throwing.
    /// </summary>
    public interface IFileSystemWatcherWrapper : ICancellable, IDisposable
    {
        bool IsRunning { get; }
        string WorkspaceName { get; }

        event EventHandler SyncRequired;
        event EventHandler<FSChangeEventArgs> PathsChanged;
        event EventHandler<ErrorEventArgs> Error;

        bool Start();
        bool Pauze();
        bool Stop();
        bool Flush();

        IFilesystemWatcher GetFilesystemWatcher();
    }

    /// <summary>
    /// Subclasses supply the concrete watcher through GetWatcher and can raise this class's events
    /// through the protected Invoke helpers.
    /// </summary>
    public abstract class FileSystemWatcherWrapper : Cancellable, IFileSystemWatcherWrapper
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(FileSystemWatcherWrapper));

        public event EventHandler Started;
        public event EventHandler Pauzed;
        public event EventHandler Stopped;
        public event EventHandler SyncRequired;
        public event EventHandler<FSChangeEventArgs> PathsChanged;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Becomes true only after a successful Start and false only after a successful Pauze or
        /// Stop; a failed call leaves it unchanged.
        /// </summary>
        public bool IsRunning { get; private set; }
        public string WorkspaceName
        {
            // Read from the replica on each access rather than cached.
            get { return _localReplica.WorkspaceName; }
        }

        /// <summary>
        /// These three stay null until Initialize succeeds in creating them.
        /// </summary>
        protected IFilesystemWatcher _watcher;
        protected IClientLocalReplica _localReplica;
        protected FilesystemEventDispatcher _dispatcher;
        /// <summary>
        /// Holds the path changes received while cancelled, to be replayed by Start.
        /// </summary>
        private IUnhandledFileSystemEvents _unhandledFileSystemEvents = null;

        private bool disposed = false;
        private bool initialized = false;
        /// <summary>
        /// Stays 0 when the two-argument constructor is used; it is passed unchanged to GetWatcher.
        /// </summary>
        private readonly int buffer;
        private readonly double delayInSeconds;

        public FileSystemWatcherWrapper(IClientLocalReplica pLocalReplica, double pDelayInSeconds)
        {
            _localReplica = pLocalReplica;
            delayInSeconds = pDelayInSeconds;
        }

        public FileSystemWatcherWrapper(IClientLocalReplica pLocalReplica, double pDelayInSeconds, int pBuffer)
        {
            _localReplica = pLocalReplica;
            buffer = pBuffer;
            delayInSeconds = pDelayInSeconds;
        }

        /// <summary>
        /// Finalizer path: Dispose(false) marks the object disposed without disposing the watcher,
        /// dispatcher or store.
        /// </summary>
        ~FileSystemWatcherWrapper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Once it has succeeded, further calls return true without rebuilding anything. If a step
        /// throws partway, initialized stays false and the next call rebuilds every object.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                if (initialized)
                {
                    return true;
                } 

                // The `as` cast passes null when the replica's DbInfo is not an ISqlLiteInfo.
                _unhandledFileSystemEvents = new UnhandledFileSystemEvents(_localReplica.DbInfo as global::DB.Data.Connection.ISqlLiteInfo);

                _watcher = GetWatcher(_localReplica.WorkspaceName, _localReplica.Root.Path, buffer);

                // The dispatcher wraps the watcher and takes the configured delay in seconds.
                _dispatcher = new FilesystemEventDispatcher(_watcher, delayInSeconds);

                _dispatcher.Started += (o, e) => { log.Error($"Started FSWatcher for [{_localReplica.WorkspaceName}] on {_localReplica.Root.Path}{System.Environment.NewLine}"); };
                // Dispatcher path changes reach subscribers only through OnPathsChanged, which
                // decides between forwarding and storing them.
                _dispatcher.PathsChanged += (o, e) => { OnPathsChanged(o, e); }; 

                // Watcher lifecycle events go through the virtual On* methods so that subclasses
                // can override how they are re-raised.
                _watcher.Started += (o, e) => { OnStarted(o, e); };
                _watcher.Pauzed += (o, e) => { OnPauzed(o, e); };
                _watcher.Stopped += (o, e) => { OnStopped(o, e); };
                _watcher.Error += (o, e) => { OnError(o, e); };

                // Set last, so an exception in any step above leaves the object uninitialized.
                initialized = true;
            }
            catch (Exception e)
            {
                log.Error("Could not INITIALIZE FileSystemWatcher for vault [" + _localReplica.WorkspaceName + "]: " + e.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Stored changes are replayed synchronously before the watcher starts, so subscribers get
        /// them ahead of new changes. A replay failure, including a missing Initialize, is caught
        /// here; the watcher start that follows then decides the result.
        /// </summary>
        public bool Start()
        {
            try
            {
                if (!initialized)
                {
                    throw new InvalidOperationException("Object not initialized call \"void Initialize()\"");
                }

                SendUnhandledFilesystemEvents();
            }
            catch (Exception)
            { }

            try
            {
                _watcher.Start();
            }
            catch (Exception e)
            {
                log.Error("Could not START FileSystemWatcher for vault [" + _localReplica.WorkspaceName + "]: " + e.Message);
                return false;
            }

            IsRunning = true;
            return true;
        }

        /// <summary>
        /// ClearAllFileSystemEvents removes the stored rows and returns them. Each row becomes a
        /// FilesystemEvent whose path is resolved from its stored relative path, and its
        /// rename-candidate flag is kept. PathsChanged is raised with this as sender even when
        /// nothing was stored.
        /// </summary>
        private void SendUnhandledFilesystemEvents()
        {
            var events = _unhandledFileSystemEvents.ClearAllFileSystemEvents().Select(c => new FilesystemEvent(_localReplica.GetIPathFromRelativePath(c.Path), c.GetEventType()) { IsRenameCandidate = c.IsRenameCandidate });
            PathsChanged?.Invoke(this, new FSChangeEventArgs(events));
        }

        public bool Pauze()
        {
            try
            {
                if (!initialized)
                {
                    throw new InvalidOperationException("Object not initialized call \"void Initialize()\"");
                }

                _watcher.Pauze();
            }
            catch (Exception e)
            {
                log.Error("Could not PAUZE FileSystemWatcher for vault [" + _localReplica.WorkspaceName + "]: " + e.Message);
                return false;
            }

            IsRunning = false;

            return true;
        }


        public bool Stop()
        {
            try
            {
                if (!initialized)
                {
                    throw new InvalidOperationException("Object not initialized call \"void Initialize()\"");
                }

                _watcher.Stop();
            }
            catch (Exception e)
            {
                log.Error("Could not STOP FileSystemWatcher for vault [" + _localReplica.WorkspaceName + "]: " + e.Message);
                return false;
            }

            IsRunning = false;
            return true;
        }

        /// <summary>
        /// Flushes the watcher before the dispatcher that sits on top of it.
        /// </summary>
        public bool Flush()
        {
            try
            {
                if (!initialized)
                {
                    throw new InvalidOperationException("Not initialized call \"void Initialize()\"");
                }

                _watcher.Flush();
                _dispatcher.Flush();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected virtual void OnStarted(object o, EventArgs e)
        {
            Started?.Invoke(o, e);
        }

        protected virtual void OnPauzed(object o, EventArgs e)
        {
            Pauzed?.Invoke(o, e);
        }

        protected virtual void OnStopped(object o, EventArgs e)
        {
            Stopped?.Invoke(o, e);
        }

        protected virtual void OnError(object o, ErrorEventArgs e)
        {
            Error?.Invoke(o, e);
        }

        /// <summary>
        /// Any cancellation state other than NotCanceled counts as cancelled. In that state the
        /// whole batch is written to the store in one call, and a failure there propagates to the
        /// dispatcher's caller.
        /// </summary>
        protected virtual void OnPathsChanged(object o, FSChangeEventArgs e)
        {
            if (Status != CanellationState.NotCanceled)
            {
                _unhandledFileSystemEvents.Create(e.Changes.Select(ev => ev).ToList());
            }
            else
            {
                PathsChanged?.Invoke(o, e);
            }
        }

        /// <summary>
        /// Cancels the dispatcher with the same cancellation info. Confirm runs in finally, so
        /// cancellation is confirmed even when the dispatcher throws, and that exception still
        /// propagates.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            {
                _dispatcher.Cancel(info);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                confirmCancel.Confirm();
            }
        }

        /// <summary>
        /// These helpers send this object as sender, while the On* methods pass on the original
        /// sender.
        /// </summary>
        protected void InvokeStarted()
        {
            Started?.Invoke(this, new EventArgs());
        }

        protected void InvokePauze()
        {
            Pauzed?.Invoke(this, new EventArgs());
        }

        protected void InvokeStop()
        {
            Stopped?.Invoke(this, new EventArgs());
        }

        protected void InvokeNotifyPathsChanged(FSChangeEventArgs e)
        {
            PathsChanged?.Invoke(this, e);
        }

        protected void InvokeSyncRequired()
        {
            SyncRequired?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Only the first call does any work. Each member is null-checked because Initialize may
        /// never have created it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) { return; }

            if (disposing)
            {
                _watcher?.Dispose();
                _dispatcher?.Dispose();
                _unhandledFileSystemEvents?.Dispose();
            }
            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once, by the first successful Initialize, with the workspace name, the replica
        /// root and the buffer size.
        /// </summary>
        protected abstract IFilesystemWatcher GetWatcher(string name, IPath rootPath, int buffer);

        /// <summary>
        /// Returns null before Initialize has succeeded.
        /// </summary>
        public IFilesystemWatcher GetFilesystemWatcher()
        {
            return _watcher;
        }
    }
}
