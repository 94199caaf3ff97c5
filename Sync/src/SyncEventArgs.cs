using System;
using System.Linq;

namespace Sync
{
    /// <summary>
    /// Base event data that only carries the name of the workspace the event refers to.
    /// </summary>
    public class SyncEventArgs : EventArgs
    {
        public string WorkspaceName { get; private set; }

        public SyncEventArgs(string pWorkspaceName)
        {
            WorkspaceName = pWorkspaceName;
        }
    }

    /// <summary>
    /// Raised when a sync of a workspace ends; carries the outcome as a SyncResult.
    /// </summary>
    public class SyncFinishedEventArgs : SyncEventArgs
    {
        public SyncResult SyncResult { get; private set; }

        public SyncFinishedEventArgs(string pWorkpaceName, SyncResult pSyncResult) : base(pWorkpaceName)
        {
            this.SyncResult = pSyncResult;
        }
    }

    /// <summary>
    /// For easier handling of sync status events.
    /// Please note that the state order is not always linear.
    /// For example the state transition from Syncing might be UnableToSync and then ActionRequired.
    /// </summary>
    public class SyncStatusEventArgs : EventArgs
    {
        public SyncState State { get; private set; }

        public SyncStatusEventArgs(SyncState state)
        {
            State = state;
        }
    }
}
