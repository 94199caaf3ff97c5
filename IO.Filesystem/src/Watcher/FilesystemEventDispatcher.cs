/*
 * Wraps one filesystem watcher. It re-raises the watcher's Started, Pauzed, Stopped and Error
 * events with itself as sender and buffers the PathsChanged events through a delayed queue. Each
 * incoming event is added to the queue separately. When the queue raises DelayElapsed, the
 * accumulated batch is republished as a single PathsChanged. Subscriptions are made in the
 * constructor and removed only by Dispose with disposing true.
 */
namespace IO.filesystem.Watcher
{
    using ErrorHandling;
    using DaldeNor;
    using System;
    using IO.Path;

    /// <seealso cref="DaldeNor.Cancellable" />
    public partial class FilesystemEventDispatcher : Cancellable
    {
        private bool disposed;

        private IFilesystemWatcher watcher;
        /// <summary>
        /// Receives every watcher event through OnPathsChanged and returns batches through
        /// DelayElapsed.
        /// </summary>
        private FSDelayedQueueComponent<IFilesystemEvent> pathsDelay;

        /// <summary>
        /// Passes false, so Dispose skips unsubscribing and disposing the queue.
        /// </summary>
        ~FilesystemEventDispatcher()
        {
            Dispose(false);
        }

        /// <summary>
        /// Occurs when [started].
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Occurs when [pauzed].
        /// </summary>
        public event EventHandler Pauzed;

        /// <summary>
        /// Occurs when [stopped].
        /// </summary>
        public event EventHandler Stopped;

        /// <summary>
        /// Occurs when [error].
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Occurs when [paths changed].
        /// </summary>
        public event EventHandler<FSChangeEventArgs> PathsChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesystemEventDispatcher" /> class.
        /// </summary>
        /// <param name="watcher">The watcher.</param>
        /// <param name="delaySeconds">The delay seconds.</param>
        public FilesystemEventDispatcher(IFilesystemWatcher watcher, double delaySeconds)
        {
            this.watcher = watcher;
            pathsDelay = new FSDelayedQueueComponent<IFilesystemEvent>()
            {
                ProcessChangesDelay = delaySeconds
            };

            // Watcher events are forwarded from construction onward.
            Subscibe();
        }

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public void Flush()
        {
            pathsDelay.Flush();
        }

        private void Subscibe()
        {
            watcher.PathsChanged += OnPathsChanged;
            watcher.Started += OnStart;
            watcher.Stopped += OnStop;
            watcher.Pauzed += OnPauze;
            watcher.Error += OnError;

            pathsDelay.DelayElapsed += OnDelayElapsed;
        }

        private void Unsubscribe()
        {
            watcher.PathsChanged -= OnPathsChanged;
            watcher.Started -= OnStart;
            watcher.Stopped -= OnStop;
            watcher.Pauzed -= OnPauze;
            watcher.Error -= OnError;

            // Also detaches from the queue, so a batch released after disposal is not republished.
            pathsDelay.DelayElapsed -= OnDelayElapsed;
        }

        // Events

        private void OnError(object sender, ErrorEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        private void OnStart(object sender, EventArgs e)
        {
            Started?.Invoke(this, e);
        }

        private void OnStop(object sender, EventArgs e)
        {
            Stopped?.Invoke(this, e);
        }

        private void OnPauze(object sender, EventArgs e)
        {
            Pauzed?.Invoke(this, e);
        }

        private void OnDelayElapsed(object sender, DelayedQueueChangedEventArgs<IFilesystemEvent> e)
        {
            // The sender is this dispatcher, not the queue, and the whole batch travels in one
            // argument.
            PathsChanged?.Invoke(this, new FSChangeEventArgs(e.Changes));
        }

        private void OnPathsChanged(object sender, FSChangeEventArgs e)
        {
            // Each event is added on its own, so the queue's path filter applies per event and
            // events from separate watcher batches can be merged into one republished batch.
            foreach (var p in e.Changes)
            {
                pathsDelay.AddChange(p);
            }
        }
    }
}
