/*
 * Contract for a client sync problem that carries solution info, which can be replaced at any time
 * through SetSolutionInfo.
 */
using Client.Problems.Sync.Solution;
using Problems.Sync;

namespace Client.Problems.Sync
{
    public interface IClientSyncProblem : ISyncProblem
    {
        ISyncProblemSolutionInfo SyncProblemSolutionInfo { get; }

        void SetSolutionInfo(ISyncProblemSolutionInfo pSyncProblemSolutionInfo);
    }
}
