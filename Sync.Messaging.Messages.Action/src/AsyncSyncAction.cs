/*
 * Base for asynchronous request actions that act on a sync's replicas. StartAsync first calls
 * CheckSafePath and, when RequiredAccess is above Invalid, calls Authorize before it awaits
 * RunAsync. An unsafe path, a Limited result or a Denied result each return a refusal response, so
 * RunAsync is never reached. Subclasses supply Authorize and RunAsync and set RequiredAccess in
 * their constructors, before StartAsync reads it.
 */
using System;
using System.Threading.Tasks;
using Logging;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Request;
using Messaging.Response;
using Messaging.Tasks;
using SyncLib.DB;

namespace Sync.Messaging.Messages.Action
{
    public abstract partial class AsyncSyncAction<I, O> : AsyncRequestAction<I, O> where I: IRequestMessage where O : IResponseMessage
    {
        private static readonly ILog Log = LogManager.GetClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected readonly ISyncManager SyncManager;

        protected ISync SyncInfo { get; private set; }
        /// <summary>
        /// Both replica properties read through SyncInfo on every access, so they only work once
        /// SyncInfo holds a sync.
        /// </summary>
        protected Replica.ILocalReplica LocalReplica => SyncInfo.LocalReplica;
        protected Replica.IRemoteReplica RemoteReplica => SyncInfo.RemoteReplica;

        /// <summary>
        /// Defaults to ReadOnly. Setting Invalid or anything below it makes StartAsync skip
        /// Authorize entirely.
        /// </summary>
        protected AccessType RequiredAccess { get; set; } = AccessType.ReadOnly;

        public AsyncSyncAction(ISyncClient pClient, I pRequest) : this(pClient, pRequest, new SyncManagerObject())
        {
        }


        public AsyncSyncAction(ISyncClient pClient, BaseTask pTask, I pRequest) : base(pClient, pRequest)
        {
        }

        public override async Task<O> StartAsync()
        {
            try
            {
                // The path check runs before authorization, so an unsafe path gets
                // REFUSED_DENIED_PATH without Authorize ever being called.
                if (!CheckSafePath())
                {
                    return FactoryResponse<O>(ResponseCode.REFUSED_DENIED_PATH);
                }
                if(RequiredAccess > AccessType.Invalid)
                { 
                    PermissionResult result = Authorize();

                    Log.Info($"Authorization result for user {Client.AuthContext.User} and sync {SyncInfo.SyncID} was {result}");

                    switch (result)
                    {
                        case PermissionResult.Limited:
                            return FactoryResponse<O>(ResponseCode.REFUSED_LIMITED);
                        
                        case PermissionResult.Denied:
                            return FactoryResponse<O>(ResponseCode.REFUSED_DENIED);

                        case PermissionResult.Granted:
                            break;
                    }
                }

                return await RunAsync();
            }
            catch(Exception e)
            {
                // The catch also covers the path check, Authorize and the log line, not only
                // RunAsync, so any exception thrown there ends as a FAIL response.
                Log.Warn($"Run for {nameof(Request)} with id {Request.ID} failed", e);
                return FactoryResponse<O>(ResponseCode.FAIL);
            }
        }

        /// <summary>
        /// The default accepts every path. Actions built from a client-supplied relative path
        /// override it.
        /// </summary>
        protected virtual bool CheckSafePath()
        {
            return true;
        }

        protected abstract PermissionResult Authorize();

        protected abstract Task<O> RunAsync();
    }
}
