/*
 * Event data pairing the database event whose handling failed with the response code reported for
 * it; both are set once in the constructor.
 */
using Messaging.Enum;
using System;

namespace SyncLib.Client.Syncing
{
    public class SyncHandleSpecialExceptionEventArgs : EventArgs
    {
        public SyncLib.DB.Models.Event FailedEvent { get; private set; }
        public ResponseCode Code { get; private set; }

        public SyncHandleSpecialExceptionEventArgs(SyncLib.DB.Models.Event pEvent, ResponseCode pResponseCode)
        {
            this.FailedEvent = pEvent;
            this.Code = pResponseCode;
        }
    }
}
