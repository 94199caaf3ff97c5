using System.Collections.Generic;
using System.Threading;
using SyncLib.DB.Models.Info;
using DaldeNor;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Orders compare events before handlers run; the token lets a long sort be cancelled.
    /// </summary>
    public interface IEventOrderer : ITokenCancelled
    {
        /// <summary>
        /// Sorts a list of IInfoPair.
        /// </summary>
        /// <param name="pEvents">IInfoPairs</param>
        /// <returns>Sorted IInfoPairs</returns>
        List<ICompareEvent> SortEvents(List<ICompareEvent> pEvents);

        /// <summary>
        /// Sorts a list of IInfoPair.
        /// </summary>
        /// <param name="pEvents">IInfoPairs</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Sorted IInfoPairs</returns>
        List<ICompareEvent> SortEvents(List<ICompareEvent> pEvents, CancellationToken token);
    }
}
