using System;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// The sync state and ETA a Syncer reports when either changes. Written from its users
    /// (Syncer raises it, 062 ClientVault reads Info.SyncState and Info.Eta); the tree has none.
    /// </summary>
    public class SyncerEventArgs : EventArgs
    {
        public ETASyncInfo Info { get; }

        public SyncerEventArgs(ETASyncInfo info)
        {
            Info = info;
        }
    }
}
