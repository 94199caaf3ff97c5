using DaldeNor;

namespace Sync.Archive
{
    /// <summary>
    /// Written from its users (027 CachedArchive, 048 ClientHybridArchive): an archive that keeps its nodes in a
    /// cache it loads on demand.
    /// </summary>
    public interface ICachedArchive : IArchive, ILoadable
    {
    }
}
