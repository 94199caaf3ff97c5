/*
 * Event info contract that adds a settable sync path type to IEventInfo.
 */
using SyncLib.DB.Models.Info;

namespace SyncLib.DB 
{
    public interface IReplicaEventInfo : IEventInfo
    {
        SyncPathType SyncType { get; set; }
    }
}
