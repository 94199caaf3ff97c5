/*
 * Holds the per-workspace context a client sync works with: the workspace name and label, the
 * indexer, the local replica, the collection of client sync problems and the log group. Every
 * value except SyncInfoNotifier is set once in the constructor and is read-only from outside.
 */
using IO;
using Logging;
using SyncLib.Client.Replica;
using Client.Problems.Sync;
using Problems.Sync;
using SyncLib.Indexing;

namespace SyncLib.Client.Syncing
{
    public class ClientSyncInfo
        : IClientSyncInfo
    {
        public ClientSyncInfo(string workspaceName, string workspaceLabel, IIndexer indexer, IClientLocalReplica localReplica, ISyncProblems<IClientSyncProblem> SyncProblems, LogGroup logs)
            : base()
        {
            Indexer = indexer;
            WorkspaceName = workspaceName;
            WorkspaceLabel = workspaceLabel;
            LocalReplica = localReplica;
            this.SyncProblems = SyncProblems;
            SyncInfoNotifier = SyncInfoNotifier;
            Logs = logs;
        }

        public string WorkspaceName { get; private set; }

        public string WorkspaceLabel { get; private set; }

        public LogGroup Logs { get; private set; }

        public IClientLocalReplica LocalReplica { get; private set; }

        public ISyncProblems<IClientSyncProblem> SyncProblems { get; private set; }

        /// <summary>
        /// Publicly settable so that an owner such as Syncer can install its own handler after
        /// construction. It then receives ETA and status notifications for this workspace.
        /// </summary>
        public ISyncInfoHandlerNotifier SyncInfoNotifier { get; set; }

        public IIndexer Indexer { get; private set; }
    }
}
