/*
 * Wraps System.IO.FileSystemWatcher so that changes under one root directory, including its
 * subdirectories, become FilesystemEvent notifications on PathsChanged, and failures are raised on
 * Error. Start builds a fresh watcher through Setup, which retries with growing delays, and then
 * subscribes the private handlers. Pauze and Stop only unsubscribe those handlers. Each handler
 * expands short path names, makes the full path relative to rootPath.Absolute and rebuilds a
 * WindowsPath before raising an event. Renames become a RenameNew plus a RenameDelete event,
 * except for names matching the Unison or .sync tests.
 */
using System;
using System.IO;
using ErrorHandling;
using IO.filesystem.Watcher;
using IO.filesystem.windows.Path;
using IO.Path;
using Logging;
using DaldeNor;

namespace IO.filesystem.windows.Watcher
{
    public class WindowsFilesystemWatcher : IFilesystemWatcher
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(WindowsFilesystemWatcher));
        /// <summary>
        /// Byte size handed to FileSystemWatcher.InternalBufferSize; when changes arrive faster
        /// than they are drained, the watcher raises its Error event, which HandleError turns into
        /// an FSW_BufferOverflow report.
        /// </summary>
        private readonly int buffer;
        /// <summary>
        /// Serves both as the directory being watched and as the base that every reported path is
        /// made relative to.
        /// </summary>
        private readonly IPath rootPath;
        /// <summary>
        /// Replaced on each Setup and released in Dispose; it is null before the first Start and
        /// after Dispose.
        /// </summary>
        private FileSystemWatcher filesystemWatcher;

        public event EventHandler Started;
        public event EventHandler Pauzed;
        public event EventHandler Stopped;

        public event EventHandler<ErrorHandling.ErrorEventArgs> Error;
        public event EventHandler<FSChangeEventArgs> PathsChanged;

        public string Name { get; private set; }
        /// <summary>
        /// Setup stops retrying once its counter equals this value, so with the default of 50 there
        /// are 51 attempts in all.
        /// </summary>
        public int MaxRetriesOnError { get; set; } = 50;

        public WindowsFilesystemWatcher(string name, IPath rootPath, int buffer, IRootlessPathFactory pathfactory)
        {
            Name = name;
            this.rootPath = rootPath;
            this.buffer = buffer;
        }

        /// <summary>
        /// On the finalizer path, Dispose(false) only marks the object disposed and leaves the
        /// managed watcher untouched.
        /// </summary>
        ~WindowsFilesystemWatcher()
        {
            Dispose(false);
        }

        /// <summary>
        /// Retry n, counting from 0, sleeps 100 + 50·n ms before the next attempt, so the default
        /// 50 retries wait 100, 150, … 2550 ms, about 66 seconds in total, before the final failure
        /// is reported and logged as fatal; that failure is not rethrown.
        /// </summary>
        private void Setup(int reties)
        {
            try
            {
                // Unhooks the handlers from the previous watcher before it is disposed and
                // replaced, so the old instance cannot feed events into this object.
                TearDown();
                filesystemWatcher?.Dispose();
                filesystemWatcher = new FileSystemWatcher();

                filesystemWatcher.InternalBufferSize = buffer;
                filesystemWatcher.Path = rootPath.Absolute;
                filesystemWatcher.IncludeSubdirectories = true;
                filesystemWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                if (reties == MaxRetriesOnError)
                {
                    Singleton<ErrorReportManager>.Instance.Report(
                        (int)LogCode.FSW_FailedToStart,
                        $"Enableling windows filesysten watcher failed after {MaxRetriesOnError} tries",
                        ex);

                    log.Fatal($"Enableling windows filesysten watcher failed after {MaxRetriesOnError} tries", ex);
                }
                else
                {
                    log.Debug($"Enableling windows filesysten watcher failed retry for {reties} time(s)", ex);
                    System.Threading.Thread.Sleep(100 + (reties * 50));
                    Setup(++reties);
                }
            }
        }

        private void TearDown()
        {
            try
            {
                if (filesystemWatcher != null)
                {
                    filesystemWatcher.Changed -= HandleChanges;
                    filesystemWatcher.Created -= HandleChanges;
                    filesystemWatcher.Deleted -= HandleChanges;
                    filesystemWatcher.Renamed -= HandleRenamed;
                    filesystemWatcher.Error -= HandleError;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shared handler for Created, Deleted and Changed notifications; because SendChange runs
        /// inside the try block, exceptions thrown by PathsChanged subscribers are also caught and
        /// reported here.
        /// </summary>
        private void HandleChanges(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Paths flagged by PathUtil.IsWindowsFilestreamPath produce no event at all.
                if (PathUtil.IsWindowsFilestreamPath(e.Name)) return;

                // The full path is expanded before being made relative to rootPath.Absolute;
                // e.Name itself is only used for the filestream test and for error messages.
                var path = PathUtil.ExpandShortPathName(e.FullPath);
                var relPath = PathHelper.GetRelativePath(rootPath.Absolute, path);

                switch (e.ChangeType)
                {
                    case WatcherChangeTypes.Created:
                        SendChange(new FilesystemEvent(WindowsPath.CreateFromRelativePath(rootPath.Absolute, relPath), FilesystemEventType.New));
                        break;
                    case WatcherChangeTypes.Deleted:
                        SendChange(new FilesystemEvent(WindowsPath.CreateFromRelativePath(rootPath.Absolute, relPath), FilesystemEventType.Deleted));
                        break;
                    case WatcherChangeTypes.Changed:
                        SendChange(new FilesystemEvent(WindowsPath.CreateFromRelativePath(rootPath.Absolute, relPath), FilesystemEventType.DataUpdated));
                        break;
                    // Any other change type is reported to ErrorReportManager and raised through
                    // Error, and no PathsChanged event is sent.
                    default:
                        Singleton<ErrorReportManager>.Instance.Report((int)LogCode.FileSystemWatcher,
                            $"An unknown file action occurred on the file \"{relPath}\"", null);

                        OnError((int)LogCode.FileSystemWatcher, $"An unknown file action occurred on the file \"{relPath}\"");
                        break;
                }
            }
            catch (Exception ex)
            {
                // The message uses e.Name because relPath may not have been computed yet when the
                // exception occurred.
                Singleton<ErrorReportManager>.Instance.Report((int)LogCode.FileSystemWatcher,
                    $"An error occurred on the file \"{e.Name}\"", ex);

                OnError((int)LogCode.FileSystemWatcher, $"An error occurred on the file \"{e.Name}\"", ex);
            }
        }

        private void SendChange(FilesystemEvent @event)
        {
            // Subscribers run synchronously on the thread that raised the watcher event, so a slow
            // subscriber delays the handler that called this.
            PathsChanged?.Invoke(this, new FSChangeEventArgs(@event));
        }

        /*
         *  MS-Word makes renamed events on every save
         *  that will also fire for example
         *      Launching lastbackup2.doc AND
         *      Test 7.doc,
         *      then change
         *      Test 7.doc TO launching lastbackup2.doc. 
        */
        private void HandleRenamed(object sender, RenamedEventArgs e)
        {
            try
            {
                // An empty old or new name raises Error with code 0 and skips ErrorReportManager,
                // unlike the other failure paths.
                if (string.IsNullOrEmpty(e.OldName) || string.IsNullOrEmpty(e.Name))
                {
                    OnError(0, $"Rename Old and/or New name is empty or null");
                    return;
                }
                // If either side of the rename is a filestream path, the whole rename is ignored.
                if (PathUtil.IsWindowsFilestreamPath(e.OldName) || PathUtil.IsWindowsFilestreamPath(e.Name)) return;

                var newPath = PathUtil.ExpandShortPathName(e.FullPath);
                var oldPath = PathUtil.ExpandShortPathName(e.OldFullPath);

                var resultNewName = PathHelper.GetRelativePath(rootPath.Absolute, newPath);
                var resultOldName = PathHelper.GetRelativePath(rootPath.Absolute, oldPath);

                // The substring may appear anywhere in either relative name and is matched
                // case-sensitively; only a New event for the new name is sent, and no event is
                // sent for the old name.
                if (resultOldName.Contains(".unison.tmp") || resultNewName.Contains(".unison.tmp"))
                {
                    //above if identifies the Unison Sync Program and a present non permanent  solution is to create an event on the unison temporary file instead of the actual file being changed. This seems to be suggested by the fact that the temporary file strings are always found with the actual file name in an add and a delete file system event.

                    SendChange(new FilesystemEvent(WindowsPath.CreateFromRelativePath(rootPath.Absolute, resultNewName), FilesystemEventType.New));

                    IO.filesystem.windows.Explorer.WindowsExplorer.Refresh(newPath);
                }
                else
                {
                    // Both tests are case-sensitive: the absolute old path must contain ".Sync"
                    // and the relative old name must end in lower-case ".sync"; such renames only
                    // refresh Explorer and raise no event.
                    if (oldPath.Contains(".Sync") && resultOldName.EndsWith(".sync"))
                    {
                        IO.filesystem.windows.Explorer.WindowsExplorer.Refresh(newPath);
                    }
                    else // rename
                    {
                        // The new name is raised before the old one, both with the extra true
                        // argument, so subscribers see two separate PathsChanged calls for one
                        // rename.
                        SendChange(new FilesystemEvent(WindowsPath.CreateFromRelativePath(rootPath.Absolute, resultNewName), FilesystemEventType.RenameNew, true));
                        SendChange(new FilesystemEvent(WindowsPath.CreateFromRelativePath(rootPath.Absolute, resultOldName), FilesystemEventType.RenameDelete, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report((int)LogCode.FileSystemWatcher,
                    $"Error occurred while detecting renamed file.", ex);

                OnError((int)LogCode.FileSystemWatcher, $"Error occurred while detecting renamed file.");
            }
        }

        /// <summary>
        /// Handles buffer overflows and other watcher failures by reporting and raising Error with
        /// FSW_BufferOverflow; this method itself schedules nothing.
        /// </summary>
        private void HandleError(object sender, System.IO.ErrorEventArgs e)
        {
            Singleton<ErrorReportManager>.Instance.Report((int)LogCode.FSW_BufferOverflow,
                "An error occurred in the FileSystemWatcher. Probably just too many files changed. A fullSync will be scheduled.", e.GetException());

            OnError((int)LogCode.FSW_BufferOverflow, "An error occurred in the FileSystemWatcher. Probably just too many files changed. A fullSync will be scheduled.");
        }

        /// <summary>
        /// Each call discards any existing watcher and builds a new one, so after Pauze or Stop it
        /// resumes with a fresh buffer; changes made while paused are never delivered.
        /// </summary>
        public void Start()
        {
            TearDown();
            Setup(reties: 0);

            // Handlers are attached only here, after Setup returns, and TearDown is what detaches
            // them again.
            filesystemWatcher.Changed += HandleChanges;
            filesystemWatcher.Created += HandleChanges;
            filesystemWatcher.Deleted += HandleChanges;
            filesystemWatcher.Renamed += HandleRenamed;
            filesystemWatcher.Error += HandleError;

            Started?.Invoke(this, new EventArgs());
        }

        public void Pauze()
        {
            // Only detaches the handlers; the underlying FileSystemWatcher keeps running and its
            // changes are dropped until Start replaces it.
            TearDown();
            Pauzed?.Invoke(this, new EventArgs());
        }

        public void Stop()
        {
            // Has the same effect as Pauze apart from the event raised; the watcher is released
            // only by Dispose or replaced by Start.
            TearDown();
            Stopped?.Invoke(this, new EventArgs());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls no-ops, and managed cleanup runs only when
            // called from Dispose(), not from the finalizer.
            if (disposed) return;
            if (disposing)
            {
                TearDown();
                filesystemWatcher?.Dispose();
                filesystemWatcher = null;
            }

            disposed = true;
        }

        private void OnError(int code, string message = "", Exception ex = null)
        {
            Error?.Invoke(this, new ErrorHandling.ErrorEventArgs(code, message, ex));
        }

        /// <summary>
        /// Does nothing; events are raised as they arrive, so this class keeps no queue to flush.
        /// </summary>
        public void Flush()
        {
        }
    }
}
