/*
 * Declares a small exception hierarchy rooted at ArchiveException, which derives from
 * System.Exception. Each subclass only passes a message and an optional inner exception up to its
 * base, so one catch of ArchiveException handles all of them.
 */
using System;

namespace SyncLib.Archive
{
    /// <summary>
    /// Catching this type also catches the three subclasses declared below.
    /// </summary>
    public class ArchiveException : Exception
    {
        public ArchiveException(string message) : base(message) { }
        /// <summary>
        /// Keeps the causing exception as InnerException so its stack trace survives.
        /// </summary>
        public ArchiveException(string message, Exception inner) : base(message, inner) { }
    }

    public class ArchiveNodeNotFoundExceptions : ArchiveException
    {
        public ArchiveNodeNotFoundExceptions(string message) : base(message) { }
        public ArchiveNodeNotFoundExceptions(string message, Exception inner) : base(message, inner) { }
    }

    public class ArchiveCacheAndDatabaseNotInSyncException : ArchiveException
    {
        public ArchiveCacheAndDatabaseNotInSyncException(string message) : base(message) { }
        public ArchiveCacheAndDatabaseNotInSyncException(string message, Exception inner) : base(message, inner) { }
    }

    public class ArchiveWrongNodeTypeException : ArchiveException
    {
        public ArchiveWrongNodeTypeException(string message) : base(message) { }
        public ArchiveWrongNodeTypeException(string message, Exception inner) : base(message, inner) { }
    }
}
