/*
 * Collects the events and nodes under a path: either the recursive local and remote lists or the
 * single new-event pair. Each comes in a blocking form and a Task-returning form. IsGathering
 * reports whether gathering is under way.
 */
using System.Threading.Tasks;
using DaldeNor;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.Syncing
{
    public interface ISyncEventGatherer : ITokenCancelled
    {
        #region Properties
        /// <summary>
        /// Are we gathering data events?
        /// </summary>
        bool IsGathering{ get; }
        #endregion Properties

        RecursivePathEntries GetRecursiveEventsFromPath(IO.Path.IPath path);

        Task<RecursivePathEntries> GetRecursiveEventsFromPathAsync(IO.Path.IPath path);

        NewPathEntries GetNewEventsFromPath(IO.Path.IPath path);

        Task<NewPathEntries> GetNewEventsFromPathAsync(IO.Path.IPath path);
    }
}
