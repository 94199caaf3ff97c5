using Sync.Archive;

namespace SyncLib.Archive
{
    /// <summary>
    /// Written from its users (ClientCachedArchive implements it, ClientHybridArchive calls it as it calls
    /// IClientArchive and loads it through ILoadable): the client archive kept in memory.
    /// </summary>
    public interface IClientCachedArchive : IClientArchive, ICachedArchive
    {
    }

    /// <summary>
    /// Written from its user ClientHybridArchive: the client archive that serves from the cache once loaded and
    /// from the database before.
    /// </summary>
    public interface IClientHybridArchive : IClientArchive
    {
    }
}
