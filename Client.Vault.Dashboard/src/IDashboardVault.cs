using Client.Problems.Sync;
using Ignores;
using Logging;
using SyncLib.Client.Replica;
using System.Threading.Tasks;
using System;

namespace Client.Vault.Dashboard
{
    /// <summary>
    /// Represents a subset of the features available for the DMC to control.
    /// </summary>
    public interface IDashboardVault : IClientVault
    {
        /// <summary>
        /// Event is initiated when from tray user request manual DMC vault sync
        /// </summary>
        event EventHandler StartSync;
        #region Properties
        /// <summary>
        /// Logger
        /// </summary>
        LogGroup Logger { get; }

        /// <summary>
        /// Local replica database.
        /// </summary>
        IClientLocalReplica LocalReplica { get; }

        /// <summary>
        /// Local sync problems.
        /// </summary>
        IClientSyncProblems SyncProblems { get; }

        /// <summary>
        /// Vault ignores.
        /// </summary>
        IIgnores Ignores { get; }
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Close local database and remove any running timers.
        /// </summary>
        /// <returns></returns>
        Task Close(bool stopIndexig);
        #endregion
    }
}
