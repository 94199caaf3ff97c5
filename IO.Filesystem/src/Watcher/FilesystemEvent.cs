namespace IO.filesystem.Watcher
{
    using IO.Path;
    using System;

    /// <summary>
    /// One change seen under a watched root; the dispatcher queues these and passes them on in
    /// batches.
    /// </summary>
    public class FilesystemEvent : IFilesystemEvent
    {
        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public DateTime TimeStamp
        {
            get; private set;
        }

        /// <summary>
        /// Gets or sets the event type.
        /// </summary>
        /// <value>The type of the event.</value>
        public FilesystemEventType EventType
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        public IPath Path
        {
            get;set;
        }

        public bool IsRenameCandidate
        {
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesystemEvent"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="eventType">Type of the event.</param>
        public FilesystemEvent(IPath path, FilesystemEventType eventType)
        {
            Path = path;
            EventType = eventType;
            // Stamped with local time when the object is built, not when the change happened on
            // disk.
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesystemEvent"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="isRenameCandidate">if set to <c>true</c> [is rename candidate].</param>
        public FilesystemEvent(IPath path, FilesystemEventType eventType, bool isRenameCandidate)
        {
            Path = path;
            EventType = eventType;
            TimeStamp = DateTime.Now;
            IsRenameCandidate = isRenameCandidate;
        }

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Path must be set, or this throws.
            return "[Event" + EventType + "] on " + Path.Relative;
        }
    }
}
