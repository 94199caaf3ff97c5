/*
 * Event info that also names the workspace and location of a server event.
 */
namespace SyncLib.DB.Models.Info
{
    public interface IServerEventInfo : IEventInfo
    {
        string WorkspaceName { get; set; }
        string LocationID { get; set; }
    }
}
