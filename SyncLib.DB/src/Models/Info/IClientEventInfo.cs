/*
 * Event info contract carrying the client-side sync settings (direction, status, path type,
 * priority, revert and recursion) on top of IEventInfo.
 */
using SyncLib.DB;

namespace SyncLib.DB.Models.Info
{
    public interface IClientEventInfo : IEventInfo
    {
        SyncDirection SyncDirection { get; set; }
        SyncStatus SyncStatus { get; set; }
        SyncPathType SyncType { get; set; }
        bool HighPriority { get; set; }
        bool Revert { get; set; }
        RecursiveMode RecursiveMode { get; set; }
    }
}
