/*
 * Mutable holder for one problem's solution: the constructor fixes the type, while the solution
 * path and elected origin keep their default values until their setters are called.
 */
using IO.Path;
using Problems.Sync;
using Problems.Sync.Solution;

namespace Client.Problems.Sync.Solution
{
    public class SyncProblemSolutionInfo : ISyncProblemSolutionInfo
    {
        private IPath solutionPath;
        private PathOrigin electedOrigin;

        public SyncProblemSolutionType SyncProblemSolutionType => syncProblemSolutionType;
        public IPath SolutionPath => solutionPath;
        public PathOrigin ElectedOrigin => electedOrigin;

        private SyncProblemSolutionType syncProblemSolutionType = SyncProblemSolutionType.Simple;

        public SyncProblemSolutionInfo(SyncProblemSolutionType pSyncProblemSolutionType)
        {
            syncProblemSolutionType = pSyncProblemSolutionType;
        }

        /// <summary>
        /// Overwrites the stored path without any check, so a null path is kept as given.
        /// </summary>
        public void SetSolutionPath(IPath pSolutionPath)
        {
            solutionPath = pSolutionPath;
        }

        public void SetElectedOrigin(PathOrigin pElectedOrigin)
        {
            electedOrigin = pElectedOrigin;
        }
    }
}
