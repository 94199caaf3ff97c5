/*
 * Base for the client's concrete sync problem solutions, giving each subclass the client local
 * replica it acts on and the log group it writes to.
 */
using IO.Path;
using Logging;
using Problems.Sync;
using Problems.Sync.Solution;
using SyncLib.Client.Replica;
using SyncLib.DB.Models;

namespace Client.Problems.Sync.Solution {
    public abstract class ClientSyncProblemSolution : SyncProblemSolution {
        protected IClientLocalReplica localReplica;
        protected LogGroup logger;

        public ClientSyncProblemSolution(ISyncProblem pSyncProblem, IClientLocalReplica pLocalReplica, LogGroup pLogger) : base(pSyncProblem) {
            localReplica = pLocalReplica;
            logger = pLogger;
        }
    }
}
