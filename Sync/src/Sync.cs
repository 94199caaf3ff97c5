/*
 * Holds one sync run's identity, its client, the local and remote replicas and the transfer type,
 * and owns a cancellation source for the run. The constructor can hand that source's token to both
 * replicas. Cancel signals the token, and Dispose releases the source once, guarded by a flag.
 */
using System;
using System.Threading;
using Messaging.Client;
using Sync.Messaging.Enum;
using Sync.Replica;

namespace Sync
{
    public class Sync : ISync, IDisposable
    {
        private bool _Disposed;

        public string SyncID { get; private set; }

        public ISyncClient Client { get; private set; }

        public ILocalReplica LocalReplica { get; private set; }

        public IRemoteReplica RemoteReplica { get; private set; }

        public TransferType TransferType { get; }

        private readonly CancellationTokenSource _CancellationTokenSource = new CancellationTokenSource();

        public CancellationToken CancellationToken => _CancellationTokenSource.Token;

        public Sync(string pSyncID, ISyncClient pClient, ILocalReplica pLocalReplica, IRemoteReplica pRemoteReplica, bool setCancelation, TransferType transferType)
        {
            this.SyncID = pSyncID;
            this.Client = pClient;
            this.LocalReplica = pLocalReplica;
            this.RemoteReplica = pRemoteReplica;
            this.TransferType = transferType;

            // The replicas receive this run's token only when setCancelation is true. Otherwise
            // their SyncCancellationToken is not touched here, and Cancel does not reach them
            // through it.
            if (setCancelation)
            {
                this.LocalReplica.SyncCancellationToken = CancellationToken;
                this.RemoteReplica.SyncCancellationToken = CancellationToken;
            }
        }

        public void Cancel()
        {
            _CancellationTokenSource.Cancel();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            // The flag is set before anything is released, so a second call returns early and the
            // source is disposed at most once.
            _Disposed = true;

            if (disposing)
            {
                _CancellationTokenSource.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
