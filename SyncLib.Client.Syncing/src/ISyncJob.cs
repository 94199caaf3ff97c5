/*
 * A sync job for one workspace that can be started, cancelled and disposed, reports when it is
 * busy, and raises Started and Finished events.
 */
using System;
using DaldeNor;
using Sync;

namespace SyncLib.Client.Syncing
{
    public interface ISyncJob : ICancellableByToken, IDisposable
    {
        string WorkspaceName { get; }

        bool Busy { get; }

        void Start();

        event EventHandler<SyncEventArgs> Started;
        event EventHandler<SyncEventArgs> Finished;
    }
}
