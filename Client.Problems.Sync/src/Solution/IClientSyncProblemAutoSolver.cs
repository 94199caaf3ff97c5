/*
 * Contract for assigning automatic solutions, either to a single client sync problem or to a whole
 * list.
 */
using System.Collections.Generic;
using Client.Accounts;
using Client.Problems.Sync;

namespace Client.Problems.Sync.Solution
{
    public interface IClientSyncProblemAutoSolver
    {
        void SetAutoSolveSolution(IClientSyncProblem pSyncProblems);

        void SetAutoSolveSolutions(List<IClientSyncProblem> pSyncProblems);
    }
}
