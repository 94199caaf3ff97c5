using Logging;
using System;
using SyncLib.Client.Syncing.Remote.File;

namespace SyncLib.Client.Syncing
{
    public class SyncInfoHandler : ISyncInfoHandler, ISyncInfoReceiver, ISyncInfoHandlerNotifier
    {
        /// <summary>
        /// Empty default delegates let both events be raised without a null check.
        /// </summary>
        public event EventHandler<Sync.SyncStatusEventArgs> SyncStatusChanged = delegate { };
        public event EventHandler<EtaAndProgressionArgsEventArgs> EtaChanged = delegate { };

        /// <summary>
        /// Raises EtaChanged with null arguments, so subscribers must accept a null argument.
        /// </summary>
        public void UpdateEta(TimeSpan eta)
        {
            EtaChanged(this, null);
        }

        /// <summary>
        /// Raises SyncStatusChanged with null arguments, so subscribers must accept a null argument.
        /// </summary>
        public void UpdateSyncState(TimeSpan eta)
        {
            SyncStatusChanged(this, null);
        }
    }
}
