/*
 * Synchronous counterpart of AsyncSyncAction with the same gatekeeping: Start calls CheckSafePath,
 * then Authorize when RequiredAccess is above Invalid, and only then calls Run. Refusals and
 * exceptions come back as responses made by FactoryResponse, so Start does not throw for failures
 * inside that sequence.
 */
using System;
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
    public abstract partial class SyncAction<I, O> : RequestAction<I, O> where I : IRequestMessage where O : IResponseMessage
    {
        private static readonly ILog Log = LogManager.GetClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected readonly ISyncManager SyncManager;

        protected ISync SyncInfo { get; private set; }
        protected Replica.ILocalReplica LocalReplica => SyncInfo.LocalReplica;
        protected Replica.IRemoteReplica RemoteReplica => SyncInfo.RemoteReplica;

        /// <summary>
        /// Defaults to ReadOnly. Subclasses such as FileDataRequest raise it in their constructors.
        /// </summary>
        protected AccessType RequiredAccess { get; set; } = AccessType.ReadOnly;

        public SyncAction(ISyncClient pClient, I pRequest) : this(pClient, pRequest, new SyncManagerObject())
        {
        }
        
        public SyncAction(ISyncClient pClient, BaseTask pTask, I pRequest) : base(pClient, pRequest)
        {
        }

        public override O Start()
        {
            try
            {
                if (!CheckSafePath())
                {
                    return FactoryResponse<O>(ResponseCode.REFUSED_DENIED_PATH);
                }
                // Authorization is attempted only for access levels greater than Invalid.
                if (RequiredAccess > AccessType.Invalid)
                {
                    PermissionResult result = Authorize();

                    Log.Info($"Authorization result for user {Client.AuthContext.User} and sync {SyncInfo.SyncID} was {result}");

                    // Only Limited and Denied stop the request, returning REFUSED_LIMITED and
                    // REFUSED_DENIED. Granted breaks out of the switch and continues to Run.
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

                return Run();
            }
            catch (Exception e)
            {
                // The warning includes Request.ID and the exception, while the client receives
                // only the FAIL code.
                Log.Warn($"Run for {nameof(Request)} with id {Request.ID} failed", e);
                return FactoryResponse<O>(ResponseCode.FAIL);
            }
        }

        /// <summary>
        /// Accepts all paths unless overridden, for example by Delete and FileDataRequest, which
        /// return their resolved path's IsSafePath.
        /// </summary>
        protected virtual bool CheckSafePath()
        {
            return true;
        }

        protected abstract PermissionResult Authorize();

        protected abstract O Run();
    }
}
