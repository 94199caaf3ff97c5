/*
 * Declares the contracts for reporting sync status and ETA: receivers expose status and ETA events
 * to listeners, while notifiers take ETA and sync-state updates pushed in as TimeSpan values,
 * alongside two callbacks that carry a single event.
 */
namespace SyncLib.Client.Syncing
{
    using DB = SyncLib.DB;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using DaldeNor;
    using Sync;

    public delegate void ConflictDetected(DB.Models.Event pEvent);

    public delegate void ReplicaCompareEventHandled(DB.Models.Event pEvent);

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Legacy")]
    public interface ISyncInfoReceiver
    {
        event EventHandler<SyncStatusEventArgs> SyncStatusChanged;
        event EventHandler<EtaAndProgressionArgsEventArgs> EtaChanged;
    }

    public interface ISyncInfoHandlerNotifier
    {
        void UpdateEta(TimeSpan eta);
        void UpdateSyncState(TimeSpan eta);
    }
}
