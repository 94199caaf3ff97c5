/*
 * Carries the failed event and its SyncError to OnFailedPath listeners; SyncHandler builds it from
 * CompareEvent.Event, and both values are fixed by the constructor.
 */
using Problems.Sync;
using SyncLib.DB.Models;
using System;

namespace SyncLib.Client.Syncing
{
    using Event = SyncLib.DB.Models.Event;
    public class SyncHandleErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The syncproblem to report
        /// </summary>
        public SyncError Error { get; private set; }
        public Event FailedEvent { get; private set; }

        public SyncHandleErrorEventArgs(Event @event, SyncError error)
        {
           
           Error = error;
            FailedEvent = @event;
        }
    }

}
