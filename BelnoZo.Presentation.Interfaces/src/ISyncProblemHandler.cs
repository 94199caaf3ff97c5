using IO.Path;
using System.Collections.Generic;


namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// View contract for listing sync problems and conflicts per workspace and reporting which
    /// solutions the user picked.
    /// </summary>
    public interface ISyncProblemHandler : IForm
    {
        event ClickEventHandler solveClicked;
        event ClickEventHandler closeClicked;

        event genericEventHandler<GUISyncProblemType> moreInformationClicked;
        event genericEventHandler<IPath> openFileLocationClicked;

        /// <summary>
        /// Adds errors to the list. The syncProblemPath is an unique key for checking.
        /// </summary>
        /// <param name="pWorkspaceLabel"></param>
        /// <param name="pSyncProblemPath"></param>
        /// <param name="pFilePath"></param>
        /// <param name="pUnisonFilePath"></param>
        /// <param name="pSyncErrorType"></param>
        /// <param name="pSyncProblemSolutions"></param>
        /// <param name="pSuggestedSyncProblemSolution"></param>
        void AddSyncProblem(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution);

        /// <summary>
        /// Conflicts carry both sides' event, size and date so the user can compare local and
        /// remote before choosing a solution.
        /// </summary>
        void AddConflict(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent, long pLocalSize, long pRemoteSize, string pLocalDate, string pRemoteDate, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution);

        /// <summary>
        /// Removes a sync problem.
        /// </summary>
        /// <param name="pWorkspaceLabel">Workspace label to detect the correct log.</param>
        /// <param name="pSyncProblemPath">Unique identifier for the log.</param>
        /// <param name="pFilePath">File path for the unique identifier for the log (in case it has no syncProblemPath).</param>
        /// <param name="pUnisonFilePath">The path of the sync problem</param>
        void RemoveSyncProblem(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType);
        /// <summary>
        /// Conflicts are matched by workspace, path and both file events, not by size or date.
        /// </summary>
        void RemoveConflict(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent);

        /// <summary>
        /// Drops every problem and conflict listed under the given workspace label.
        /// </summary>
        void RemoveAllFromWorkspace(string pWorkspaceLabel);

        /// <summary>
        /// Returns only entries for the given workspace label.
        /// </summary>
        List<SyncProblemData> GetSyncProblems(string pWorkspaceLabel);
        List<SyncConflictData> GetSyncConflicts(string pWorkspaceLabel);

        /// <summary>
        /// Keyed by solution, so each solution instance maps to one path in the result.
        /// </summary>
        Dictionary<ISyncProblemSolution, IPath> GetSyncProblemsToSolve();
    }

    /// <summary>
    /// Plain value snapshot of a listed sync problem; the field names mirror the AddSyncProblem
    /// parameters.
    /// </summary>
    public struct SyncProblemData
    {
        public string WorspaceLabel;
        public IPath SyncProblemPath;
        public string FilePath;
        public string UnisonFilePath;
        public GUISyncProblemType SyncErrorType;
    }

    /// <summary>
    /// Plain value snapshot of a listed conflict, without the sizes and dates shown to the user.
    /// </summary>
    public struct SyncConflictData
    {
        public string WorspaceLabel;
        public IPath SyncProblemPath;
        public string FilePath;
        public GUIFileEvent LocalEvent;
        public GUIFileEvent RemoteEvent;
    }

    public interface ISyncProblemSolution
    {
        GUISyncProblemSolutionType Type { get; }
    }
}
