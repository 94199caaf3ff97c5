namespace IO.filesystem.Watcher
{
    using ErrorHandling;
    using IO.Path;
    using System;

    /// <seealso cref="System.IDisposable" />
    public interface IFilesystemWatcher : IDisposable
    {
        /// <summary>
        /// Started when the watcher starts logging the filesystem events.
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// Occurs when [pauzed].
        /// </summary>
        event EventHandler Pauzed;

        /// <summary>
        /// Occurs when [stopped].
        /// </summary>
        event EventHandler Stopped;

        /// <summary>
        /// Occurs when [error].
        /// </summary>
        event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Called when [actual created files].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FSChangeEventArgs"/> instance containing the event data.</param>
        event EventHandler<FSChangeEventArgs> PathsChanged;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets or sets the maximum number of retries on error.
        /// </summary>
        /// <value>The maximum number of retries on error.</value>
        int MaxRetriesOnError { get; set; }

        /// <summary>
        /// Starts this watcher.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops this watcher.
        /// </summary>
        void Stop();

        /// <summary>
        /// Pauzes this watcher.
        /// </summary>
        void Pauze();

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        void Flush();
    }
}
