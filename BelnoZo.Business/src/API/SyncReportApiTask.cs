/*
 * Reports a sync token, result and type for a workspace to the storage API and, on success,
 * records when the workspace was last updated and saves it.
 */
using Logging;
using Sync;
using System;

namespace BelnoZo.Business.API
{
    public class SyncReportApiTask : BaseStorageApiTask<SyncReportApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncReportApiTask).Name);

        public SyncReportApiTask(Workspace pWs, string pSyncToken, Sync.SyncResult pSyncResult, Sync.SyncType pType)
            : base(pWs)
        {
            StringArguments["Task"] = "SyncReport";
            StringArguments["SyncToken"] = pSyncToken;
            StringArguments["FileserverName"] = pWs.Name;
            StringArguments["SyncResult"] = pSyncResult.ToString();
            StringArguments["SyncType"] = pType.ToString();
        }

        override public void runHandler(SyncReportApiResponse pResponse)
        {
            // Replies are ignored when the workspace is null or no longer Connected.
            if (_objWorkspace == null) return;
            if (_objWorkspace.ConnectStatus != WorkspaceConnectState.Connected) return;

            if (pResponse.Success)
            {
                // The server sends an age in seconds; a value of 90 sets the stamp to 90 seconds
                // before now.
                _objWorkspace.LastUpdateDstamp = DateTime.Now.AddSeconds(-pResponse.SecondsSinceLastUpdate);

                WorkspaceFactory.getInstance().Update(_objWorkspace);
            }

        }

    }
}
