using System.Collections.Generic;
using System.Threading.Tasks;
using DaldeNor;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Turns gathered events and nodes into compare results, either for a single path or
    /// recursively.
    /// </summary>
    public interface IEventComparer : DaldeNor.ITokenCancelled
    {
        /// <summary>
        /// Compares NewPathEvnets.
        /// </summary>
        /// <param name="entries">NewPathEvents</param>
        /// <returns>List Corresponding ICompareEvents</returns>
        List<ICompareEvent> Compare(NewPathEntries entries);

        /// <summary>
        /// Compares all the events in the RecursivePathEntries and
        /// returns a list of ICompareInfo.
        /// </summary>
        /// <param name="entries">Entries </param>
        /// <returns>ICompareInfos</returns>
        List<ICompareInfo> Compare(RecursivePathEntries entries);

        /// <summary>
        /// Compares all the events in the RecursivePathEntries and
        /// returns a list of ICompareInfo.
        /// </summary>
        /// <param name="entries">Entries </param>
        /// <param name="forceHasRecursiveEvent"> Force the path has a recursive event, used in SyncLean mode</param>
        /// <returns>ICompareInfos</returns>
        List<ICompareInfo> Compare(RecursivePathEntries entries, bool forceHasRecursiveEvent);

        /// <summary>
        /// Async form of the single-path Compare.
        /// </summary>
        Task<List<ICompareEvent>> CompareAsync(NewPathEntries entries);

        /// <summary>
        /// Async counterpart of the recursive Compare; it has no overload that forces a recursive
        /// event.
        /// </summary>
        Task<List<ICompareInfo>> CompareAsync(RecursivePathEntries entries);

    }
}
