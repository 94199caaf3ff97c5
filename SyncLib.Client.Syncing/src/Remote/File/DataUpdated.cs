/*
 * Handler for remote file data updates, built on DownloadDataHandler.
 */
using IO;
using Logging;
using DaldeNor;
using Sync;
using Sync.Messaging.Enum;
using Sync.Replica;
using SyncLib.Client.Replica;
using System;
using System.Collections.Generic;

namespace SyncLib.Client.Syncing.Remote.File
{
    public partial class DataUpdated 
        : DownloadDataHandler
    {
        #region members
        /// <summary>
        /// Static, so these completion timings are shared by every DataUpdated instance in the
        /// process.
        /// </summary>
        private readonly static List<TimeSpan> _LastHandleCompletionTimes = new List<TimeSpan>();
        /// <summary>
        /// Starts at one second and is what GetAvgTime returns until the value is changed.
        /// </summary>
        private static TimeSpan _AvgCompletionTime = new TimeSpan(0, 0, 1);

        private readonly TransferType _transferType;
        #endregion members

        /// <summary>
        /// Exposes the handler itself through its ISyncHandler interface.
        /// </summary>
        public ISyncHandler Handler { get { return this; } }

        public static TimeSpan GetAvgTime()
        {
            return _AvgCompletionTime;
        }

        public override string ToString()
        {
            return "Remote File Data Updated => " + base.ToString();
        }
    }
}
