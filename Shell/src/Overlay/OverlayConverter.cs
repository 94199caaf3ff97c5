/*
 * Maps sync-layer states to overlay icons: by enum name, by an event's status string, or by
 * letting a lock outlast any new status.
 */
using BelnoZo.Business;
using Sync;
using SyncLib.DB;
using SyncLib.DB.Models;
using System;

namespace Shell.Overlay
{
    internal static class OverlayConverter
    {
        public static Overlay Get(SyncState pStatus)
        {
            return (Overlay)Enum.Parse(typeof(Overlay), pStatus.ToString());
        }

        public static Overlay Get(Event pEvent)
        {
            // The string must name a SyncStatus member or Enum.Parse throws; Syncing shows as
            // Syncing, and every other member shows as NotInSync.
            switch ((SyncStatus)Enum.Parse(typeof(SyncStatus), pEvent.SyncStatus))
            {
                case SyncStatus.Syncing: return Overlay.Syncing;
                case SyncStatus.Failed: return Overlay.NotInSync;
                default: return Overlay.NotInSync;
            }
        }

        public static Overlay Get(Overlay pOld, Overlay pNew)
        {
            return pOld == Overlay.Locked ? pOld : pNew;
        }
    }
}
