using System.Collections.Generic;
using IO.Path;
using DaldeNor;
using System;
using IO;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Finds changes between replicas; it can be cancelled by token and must be disposed.
    /// </summary>
    public interface IReplicaComparer : ICancellableByToken, IDisposable, ITokenCancelled
    {
        /// <summary>
        /// Finds all the new changes at the path.
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>List of IInfoPairs</returns>
        List<ICompareEvent> FindNewChanges(IPath path);

        /// <summary>
        /// Deletes all the children of previous nodes.
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>List of events</returns>
        List<ICompareEvent> RecursiveState(IPath path);
    }
}
