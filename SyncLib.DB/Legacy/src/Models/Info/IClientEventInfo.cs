/*
 * Client-side event info adding direction, status, sync type, priority, revert flag and recursion
 * mode; Event stores each as text.
 */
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
