/*
 * Supplies the cached index store with its database access: each GetUnitOfWork call returns a new
 * ClientUnitOfWork built over the SQLite connection info passed to the constructor.
 */
using System.Collections.Concurrent;
using DB;
using DB.Data;
using DB.Data.Connection;
using SyncLib.Archive;
using SyncLib.Client.DB;
using SyncLib.DB.Indexing;
using SyncLib.DB.UnitOfWork;
using SyncLib.DB.Models;
using SyncLib.Index;
using Logging;
using Logging.Targets;
using Sync;
using SyncLib.Shared.Index;

namespace SyncLib.Indexing
{
    public class ClientIndexInfo : CachedIndexInfo
    {
        private readonly ISqlLiteInfo DBInfo;

        /// <summary>
        /// Creates class
        /// </summary>
        /// <param name="databaseConnectionInfo">Database connection info</param>
        public ClientIndexInfo(ISqlLiteInfo databaseConnectionInfo)
        {
            DBInfo = databaseConnectionInfo;
        }

        #region Private Methods

        protected override IBaseUnitOfWork GetUnitOfWork()
        {
            // A fresh unit of work is made per call. None is kept in this class.
            return new ClientUnitOfWork(DBInfo);
        }

        #endregion
    }
}
