/*
 * Server-side event info adding workspace name and location id, copied into Event.
 */
namespace SyncLib.DB.Models.Info
{
    public interface IServerEventInfo : IEventInfo
    {
        string WorkspaceName { get; set; }
        string LocationID { get; set; }
    }
}
