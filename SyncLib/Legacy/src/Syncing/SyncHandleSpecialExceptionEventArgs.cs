/*
 * Carries the failed event and the ResponseCode that SyncHandler raises through OnSpecialException
 * for codes it passes on instead of recording as a sync problem.
 */
using Messaging.Enum;
using SyncLib.DB.Models;
using System;

namespace SyncLib.Syncing
{
    public class SyncHandleSpecialExceptionEventArgs : EventArgs
    {
        public Event FailedEvent { get; private set; }
        public ResponseCode Code { get; private set; }

        public SyncHandleSpecialExceptionEventArgs(Event pEvent, ResponseCode pResponseCode)
        {
            this.FailedEvent = pEvent;
            this.Code = pResponseCode;
        }
    }
}
