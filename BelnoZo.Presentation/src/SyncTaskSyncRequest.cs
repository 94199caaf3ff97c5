using BelnoZo.Business.API;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// The other half of the partial class, written from its caller (fetchAsync): the server's answer to the sync
    /// request. It says whether and where this workspace may sync; then the local side is gathered (fetchLocalData)
    /// and the listeners waiting on fetchCompleted are told, whatever the answer was.
    /// </summary>
    public partial class SyncTask
    {
        private void SyncRequestTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<SyncRequestApiResponse> e)
        {
            ((IApiTask<SyncRequestApiResponse>)sender).OnApiMsgHandled -= SyncRequestTask_OnApiMsgHandled;
            try
            {
                if (!e.Response.Success)
                {
                    log.Info("Sync request for " + Ws.Label + " refused: " + e.Response.Status + " " + e.Response.Message);
                    _blnSyncAllowed = false;
                    return;
                }

                _blnSyncAllowed = e.Response.SyncAllowed;
                _strSyncToken = e.Response.SyncToken;
                _strSTunnelHostname = e.Response.STunnelHostname;
                _intSTunnelPort = e.Response.STunnelPort;
                _blnSTunnelSNI = e.Response.EnableSTunnelSNI;
                _strRemotePath = e.Response.RemotePath;
                _strRootAlias = e.Response.RootAlias;
                _strSynchronizerRemoteHostname = e.Response.SynchronizerRemoteHostname;
                _enmWorkspaceAccessType = e.Response.Access;

                // Turns the sync off again when the workspace is no longer connected.
                fetchLocalData();
            }
            finally
            {
                fetchCompleted?.Invoke();
            }
        }
    }
}
