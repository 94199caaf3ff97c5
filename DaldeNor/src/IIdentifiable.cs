using System;

namespace DaldeNor
{
    /// <summary>
    /// Written from its callers (027 FileSystemHelper.SetSyncId, 007 SyncHandler): an object known by a unique id.
    /// </summary>
    public interface IIdentifiable
    {
        Guid UniqueId { get; }
    }
}
