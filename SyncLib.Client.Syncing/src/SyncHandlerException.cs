/*
 * Exception for a failed sync handler that carries the failing event's path and a SyncHandleResult
 * along with the message. The static GetException factories take an Event and copy its Path into
 * the exception, so callers can pass the event instead of its path string.
 */
using SyncLib.DB.Models;
using System;

namespace SyncLib.Client.Syncing
{
    using Event = SyncLib.DB.Models.Event;
    /// <summary>
    /// Failure of a sync handler, with the event path and a SyncHandleResult.
    /// </summary>
    public class SyncHandlerException : Exception
    {
        /// <summary>
        /// Result can be set only by the constructors. Path has a protected setter, so subclasses
        /// can still change it.
        /// </summary>
        public SyncHandleResult Result { get; private set; }
        public const string UNKNOWN_PATH = "Unknown";
        /// <summary>
        /// Both constructors overwrite this default with pPath, so passing a null pPath leaves Path
        /// null rather than "Unknown".
        /// </summary>
        public string Path { get; protected set; } = UNKNOWN_PATH;

        public SyncHandlerException(string message, string pPath, SyncHandleResult pSyncHandleResult)
            : base(message)
        {
            this.Path = pPath;
            this.Result = pSyncHandleResult;
        }

        /// <summary>
        /// The inner exception goes to the base constructor, which keeps the original failure
        /// available as InnerException.
        /// </summary>
        public SyncHandlerException(string message, Exception inner, string pPath, SyncHandleResult pSyncHandleResult)
            : base(message, inner)
        {
            this.Path = pPath;
            this.Result = pSyncHandleResult;
        }

        /// <summary>
        /// The factory methods without a result argument use SyncHandleResult.Unknown. All of them
        /// read evnt.Path, so evnt must not be null.
        /// </summary>
        public static SyncHandlerException GetException(string message, Event evnt)
        {
            return new SyncHandlerException(message, evnt.Path, SyncHandleResult.Unknown);
        }

        public static SyncHandlerException GetException(string message, Exception inner, Event evnt)
        {
            return new SyncHandlerException(message, inner, evnt.Path, SyncHandleResult.Unknown);
        }
        public static SyncHandlerException GetException(string message, Event evnt, SyncHandleResult SyncHandleResult)
        {
            return new SyncHandlerException(message, evnt.Path, SyncHandleResult);
        }

        public static SyncHandlerException GetException(string message, Exception inner, Event evnt, SyncHandleResult SyncHandleResult)
        {
            return new SyncHandlerException(message, inner, evnt.Path, SyncHandleResult);
        }
    }
}
