namespace IO.filesystem.Watcher
{
    using System;
    using System.Collections.Generic;

    /// <seealso cref="System.EventArgs" />
    public class FSChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FSChangeEventArgs"/> class.
        /// </summary>
        /// <param name="event">The event.</param>
        public FSChangeEventArgs(IFilesystemEvent @event)
        {
            // Wraps a single event as a one-item list.
            Changes = new List<IFilesystemEvent>() { @event };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FSChangeEventArgs"/> class.
        /// </summary>
        /// <param name="events">The events.</param>
        public FSChangeEventArgs(IEnumerable<IFilesystemEvent> events)
        {
            // Stores the sequence as given, without copying it, so a lazy or shared collection is
            // read when handlers enumerate it.
            Changes = events;
        }

        /// <summary>
        /// Gets or sets the changes.
        /// </summary>
        /// <value>The changes.</value>
        public IEnumerable<IFilesystemEvent> Changes
        {
            get; internal set;
        }
    }
}
