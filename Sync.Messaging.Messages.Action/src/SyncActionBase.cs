using Messaging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Request;
using Messaging.Response;

namespace Sync.Messaging.Messages.Action
{
    // The halves of SyncAction and AsyncSyncAction their callers use and no file held, written from those callers:
    // the constructor that finds the running sync the request belongs to (the request's TaskID is the sync id,
    // 027 RemoteReplica and the server send it so), and the status reply of the request's kind.
    public abstract partial class SyncAction<I, O>
    {
        public SyncAction(ISyncClient pClient, I pRequest, ISyncManager pSyncManager) : base(pClient, pRequest)
        {
            SyncManager = pSyncManager;
            SyncInfo = SyncManager.Get(pRequest.TaskID);
        }

        protected T FactoryResponse<T>(ResponseCode pCode) where T : IResponseMessage =>
            (T)MessageFactory.GetResponseMessage(Request as RequestMessage, pCode);
    }

    public abstract partial class AsyncSyncAction<I, O>
    {
        public AsyncSyncAction(ISyncClient pClient, I pRequest, ISyncManager pSyncManager) : base(pClient, pRequest)
        {
            SyncManager = pSyncManager;
            SyncInfo = SyncManager.Get(pRequest.TaskID);
        }

        protected T FactoryResponse<T>(ResponseCode pCode) where T : IResponseMessage =>
            (T)MessageFactory.GetResponseMessage(Request as RequestMessage, pCode);
    }
}
