/*
 * Chooses an automatic solution for client sync problems and stores it on each problem.
 * DetermineSolutionType maps the error and path origin to a solution type. SetAutoSolveSolution
 * then attaches a matching SyncProblemSolutionInfo, computing a new path through
 * ProblemPathStringUtilities and the local replica's path factory for the two rename types. The
 * solution factory later reads this stored info to create the solution object.
 */
using System;
using System.Collections.Generic;
using Problems.Sync;
using Sync.Replica;

namespace Client.Problems.Sync.Solution
{
    public class ClientSyncProblemAutosolver : IClientSyncProblemAutoSolver
    {
        private readonly ILocalReplica localReplica;

        public ClientSyncProblemAutosolver(ILocalReplica pLocalReplica)
        {
            localReplica = pLocalReplica;
        }

        public void SetAutoSolveSolution(IClientSyncProblem pSyncProblems)
        {
            // The chosen type decides which setter writes the solution info onto the problem.
            SyncProblemSolutionType pSolutionType = DetermineSolutionType(pSyncProblems);

            switch (pSolutionType)
            {
                case SyncProblemSolutionType.Rename:
                    SetRenameSolution(pSyncProblems);
                    break;
                case SyncProblemSolutionType.RenameLocal:
                    SetRenameLocalSolution(pSyncProblems);
                    break;
                // Leaves the problem's existing solution info untouched, so a conflict keeps
                // whatever choice was already set on it.
                case SyncProblemSolutionType.Conflict:
                    break;
                case SyncProblemSolutionType.Ignore:
                    SetIgnoreSolution(pSyncProblems);
                    break;
                case SyncProblemSolutionType.Quarantine:
                    SetQuarantineSolution(pSyncProblems);
                    break;
                case SyncProblemSolutionType.Retry:
                    SetRetrySolution(pSyncProblems);
                    break;
                default:
                    // The message carries the type and relative path so the failing problem can be
                    // identified.
                    throw new Exception("Unknown SyncProblemSolutionType, can't create SyncProblemSolution for [" + pSolutionType + "] on path [" + pSyncProblems.Path.Relative + "]");
            }
        }

        /// <summary>
        /// Applies the choice to each problem in list order. An exception on one problem stops the
        /// loop and leaves the later problems unchanged.
        /// </summary>
        public void SetAutoSolveSolutions(List<IClientSyncProblem> pSyncProblems)
        {
            foreach (IClientSyncProblem pSyncProblem in pSyncProblems)
            {
                SetAutoSolveSolution(pSyncProblem);
            }
        }

        private void SetRenameSolution(IClientSyncProblem pSyncProblem)
        {
            // Both rename variants share this path computation; only the stored solution type
            // differs.
            global::IO.Path.IPath solutionPath = GetSolutionPathForRename(pSyncProblem);

            SyncProblemSolutionInfo mSyncProblemSolutionInfo = new SyncProblemSolutionInfo(SyncProblemSolutionType.Rename);

            mSyncProblemSolutionInfo.SetSolutionPath(solutionPath);
            pSyncProblem.SetSolutionInfo(mSyncProblemSolutionInfo);
        }

        private void SetRenameLocalSolution(IClientSyncProblem pSyncProblem)
        {
            global::IO.Path.IPath solutionPath = GetSolutionPathForRename(pSyncProblem);

            SyncProblemSolutionInfo mSyncProblemSolutionInfo = new SyncProblemSolutionInfo(SyncProblemSolutionType.RenameLocal);

            mSyncProblemSolutionInfo.SetSolutionPath(solutionPath);
            pSyncProblem.SetSolutionInfo(mSyncProblemSolutionInfo);
        }

        /// <summary>
        /// A Renaming error keeps the name and only appends a number to make the absolute path
        /// unique. Any other error, such as Invalid or CouldNotBeRetrieved, first has its relative
        /// path sanitized and is then numbered.
        /// </summary>
        private global::IO.Path.IPath GetSolutionPathForRename(IClientSyncProblem pSyncProblem)
        {
            global::IO.Path.IPath pPath;

            if (pSyncProblem.SyncError == SyncError.Renaming)
            {
                pPath = ProblemPathStringUtilities.AppendNumberToPath(pSyncProblem.Path, localReplica.PathFactory);
            }
            else
            {
                pPath = ProblemPathStringUtilities.AppendNumberToInvalidChars(pSyncProblem.Path, localReplica.PathFactory);
            }

            return pPath;
        }

        private void SetIgnoreSolution(IClientSyncProblem pSyncProblem)
        {
            pSyncProblem.SetSolutionInfo(new SyncProblemSolutionInfo(SyncProblemSolutionType.Ignore));
        }

        private void SetQuarantineSolution(IClientSyncProblem pSyncProblem)
        {
            pSyncProblem.SetSolutionInfo(new SyncProblemSolutionInfo(SyncProblemSolutionType.Quarantine));
        }
        private void SetRetrySolution(IClientSyncProblem pSyncProblem)
        {
            pSyncProblem.SetSolutionInfo(new SyncProblemSolutionInfo(SyncProblemSolutionType.Retry));
        }

        /// <summary>
        /// Tests error and origin pairs in order. Invalid, Renaming or CouldNotBeRetrieved from
        /// Remote give Rename, and the same three errors from Local give RenameLocal. Anything
        /// else, including Conflict, falls through to Retry. For example, an Invalid error with
        /// origin Local returns RenameLocal.
        /// </summary>
        private SyncProblemSolutionType DetermineSolutionType(ISyncProblem pSyncProblem)
        {
            if (pSyncProblem.SyncError == SyncError.Invalid && pSyncProblem.PathOrigin == PathOrigin.Remote)
            {
                return SyncProblemSolutionType.Rename;
            }

            if (pSyncProblem.SyncError == SyncError.Renaming && pSyncProblem.PathOrigin == PathOrigin.Remote)
            {
                return SyncProblemSolutionType.Rename;
            }

            if (pSyncProblem.SyncError == SyncError.CouldNotBeRetrieved && pSyncProblem.PathOrigin == PathOrigin.Remote)
            {
                return SyncProblemSolutionType.Rename;
            }

            if (pSyncProblem.SyncError == SyncError.Invalid && pSyncProblem.PathOrigin == PathOrigin.Local)
            {
                return SyncProblemSolutionType.RenameLocal;
            }

            if (pSyncProblem.SyncError == SyncError.Renaming && pSyncProblem.PathOrigin == PathOrigin.Local)
            {
                return SyncProblemSolutionType.RenameLocal;
            }

            if (pSyncProblem.SyncError == SyncError.CouldNotBeRetrieved && pSyncProblem.PathOrigin == PathOrigin.Local)
            {
                return SyncProblemSolutionType.RenameLocal;
            }

            return SyncProblemSolutionType.Retry;
        }
    }
}
