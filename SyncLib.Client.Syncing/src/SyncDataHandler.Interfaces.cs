using System;
using DaldeNor;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Tells OnSyncDataProcessed which way the bytes moved.
    /// </summary>
    public enum SyncDataDirection
    {
        Upload,
        Download,
    }

    /// <summary>
    /// A handler that moves data, so progress can be reported in bytes.
    /// </summary>
    public interface ISyncDataHandler : ISyncHandler, IIdentifiable
    {
        #region Properties

        /// <summary>
        /// Get the amount of processed data
        /// </summary>
        Int64 ProcessedDataSize { get; }

        /// <summary>
        /// Get the remaining amount of data size
        /// </summary>
        Int64 RemainingDataSize { get; }

        /// <summary>
        /// Get the total amount of data size
        /// </summary>
        Int64 TotalDataSize { get; }

        #endregion

        #region Methods

        /// <summary>
        /// processedData is the running total of bytes processed so far, not the size of one chunk.
        /// </summary>
        void OnSyncDataProcessed(SyncDataDirection direction, Int64 processedData);

        #endregion
    }
}
