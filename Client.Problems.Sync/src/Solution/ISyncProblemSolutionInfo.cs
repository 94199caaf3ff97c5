/*
 * Solution details for a problem: the solution type is read-only, while the solution path and
 * elected origin are set afterwards through setters.
 */
using IO.Path;
using Problems.Sync;
using Problems.Sync.Solution;

namespace Client.Problems.Sync.Solution
{
    public interface ISyncProblemSolutionInfo
    {
        SyncProblemSolutionType SyncProblemSolutionType { get; }
        IPath SolutionPath { get; }
        PathOrigin ElectedOrigin { get; }

        void SetSolutionPath(IPath pSolutionPath);
        void SetElectedOrigin(PathOrigin pElectedOrigin);
    }
}
