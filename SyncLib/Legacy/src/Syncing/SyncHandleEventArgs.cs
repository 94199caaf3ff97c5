using SyncLib.Event;
using System;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Eventargs for SyncHandler's events
    /// </summary>
    public class SyncHandleEventArgs : EventArgs
    {
        /// <summary>
        /// The associated event, the Syncwork was associated with
        /// </summary>
        public ICompareEvent Event { get; private set; }
        
        /// <summary>
        /// The code of an failure of the given syncwork
        /// </summary>
        public SyncHandleResult Code { get; private set; } = SyncHandleResult.Unknown;

        /// <summary>
        /// Gets a ssignle, completed positive syncHandle eventargs
        /// </summary>
        /// <param name="pEvent">The associated event</param>
        /// <returns></returns>
        public static SyncHandleEventArgs GetEventArgs(ICompareEvent pEvent)
        {
            // Code starts as Unknown and is only changed by these factories, which is why the
            // constructor is not used directly.
            return new SyncHandleEventArgs { Code = SyncHandleResult.Success, Event = pEvent };
        }

        /// <summary>
        /// Gets a single, completed negative syncHandle eventargs
        /// </summary>
        /// <param name="pEvent">The associated event</param>
        /// <param name="pCode">The error code of the failes event</param>
        /// <returns></returns>
        public static SyncHandleEventArgs GetEventArgs(ICompareEvent pEvent, SyncHandleResult pCode)
        {
            // pCode may also be Success or Unknown; any value is passed through unchanged.
            return new SyncHandleEventArgs { Code = pCode, Event = pEvent };
        }
    }
}
