/*
 * Describes a workspace to sync by name and label, with its log group and a settable notifier for
 * ETA and sync-state updates.
 */
using SyncLib.DB.Models;
using Sync;
using Logging;

namespace SyncLib.Client.Syncing
{
    public interface ISyncInfo
    {
        #region Properties
        string WorkspaceName { get; }
        string WorkspaceLabel { get; }
        LogGroup Logs { get; }

        ISyncInfoHandlerNotifier SyncInfoNotifier
        {
            get;
            set;
        }
        
        #endregion
    }
}
