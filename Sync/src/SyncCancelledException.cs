/*
 * Exception for a cancelled sync that carries the sync's Guid along with its message.
 */
using System;

namespace Sync
{
    public class SyncCancelledException : Exception
    {
        public Guid SyncID { get; set; }

        public SyncCancelledException(Guid pSyncID, string pMessage) : base(pMessage)
        {
            this.SyncID = pSyncID;
        }
    }
}
