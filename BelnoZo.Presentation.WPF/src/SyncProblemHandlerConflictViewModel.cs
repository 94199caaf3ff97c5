using IO.Path;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// A sync conflict row (written for the build from SyncProblemHandlerViewModel, its caller): the problem
    /// item plus what happened to the file on each side.
    /// </summary>
    public class SyncProblemHandlerConflictViewModel : SyncProblemHandlerItemViewModel
    {
        public SyncProblemHandlerConflictViewModel(IPath pSyncProblemPath, string pWorkspaceLabel, string pFileName, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent,
            long pLocalSize, long pRemoteSize, string pLocalDate, string pRemoteDate)
            : base(pSyncProblemPath, pWorkspaceLabel, pFileName, null, GUISyncProblemType.SyncConflict)
        {
            LocalEventEnum = pLocalEvent;
            RemoteEventEnum = pRemoteEvent;
            LocalSize = pLocalSize;
            RemoteSize = pRemoteSize;
            LocalDate = pLocalDate;
            RemoteDate = pRemoteDate;
        }

        public GUIFileEvent LocalEventEnum { get; }

        public GUIFileEvent RemoteEventEnum { get; }

        public long LocalSize { get; }

        public long RemoteSize { get; }

        public string LocalDate { get; }

        public string RemoteDate { get; }
    }
}
