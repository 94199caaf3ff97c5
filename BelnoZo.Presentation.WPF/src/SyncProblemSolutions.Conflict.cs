/*
 * Five view-model types for conflict solutions that add no members of their own: each only passes
 * its solution to its base, so the type alone tells them apart.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    // Solution view models of the conflict solutions (written for the build from SyncProblemHandlerItemViewModel,
    // their caller, in the form of SyncProblemSolutions.cs).

    public class SyncProblemSolutionRenameLocalViewModel : SyncProblemSolutionRenameViewModel
    {
        /// <summary>
        /// Unlike the four below, it takes the rename-specific solution interface and inherits the
        /// rename base rather than the plain solution base.
        /// </summary>
        public SyncProblemSolutionRenameLocalViewModel(IRenameSyncProblemSolution pSolution) : base(pSolution)
        {
        }
    }

    /// <summary>
    /// Delete and overwrite each come as a local and remote pair; within a pair the two types
    /// differ only by name.
    /// </summary>
    public class SyncProblemSolutionDeleteLocalViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSolutionDeleteLocalViewModel(ISyncProblemSolution pSolution) : base(pSolution)
        {
        }
    }

    public class SyncProblemSolutionDeleteRemoteViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSolutionDeleteRemoteViewModel(ISyncProblemSolution pSolution) : base(pSolution)
        {
        }
    }

    public class SyncProblemSolutionOverwriteLocalViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSolutionOverwriteLocalViewModel(ISyncProblemSolution pSolution) : base(pSolution)
        {
        }
    }

    public class SyncProblemSolutionOverwriteRemoteViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSolutionOverwriteRemoteViewModel(ISyncProblemSolution pSolution) : base(pSolution)
        {
        }
    }
}
