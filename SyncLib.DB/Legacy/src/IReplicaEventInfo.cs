/*
 * Event info with a settable sync path type, which Event copies as text.
 */
namespace SyncLib.DB
{
    public interface IReplicaEventInfo : Models.Info.IEventInfo
    {
        SyncPathType SyncType { get; set; }
    }
}
