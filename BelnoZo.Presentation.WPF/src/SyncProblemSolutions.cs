/*
 * Small solution view model subclasses are built by
 * SyncProblemHandlerItemViewModel.setPossibleSolutions. The rename one adds an editable
 * NewFilename that reads and writes straight through to the wrapped solution. The temporary-ignore
 * and skip ones only pass their solution to the base constructor.
 */
using System.Collections.Concurrent;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
	public class SyncProblemSolutionRenameViewModel : SyncProblemSolutionViewModel, IRenameSyncProblemSolution
    {
        public SyncProblemSolutionRenameViewModel(IRenameSyncProblemSolution pSolution) : base(pSolution)
        {
            
        }

        public string NewFilename
        {
            get
            {
                // No copy is kept here; the value always comes from the wrapped solution.
                return ((IRenameSyncProblemSolution)_objSolution).NewFilename;
            }
            set
            {
                // Writes through to the wrapped solution and notifies only when the value differs,
                // so setting the same text again raises no change event.
                if (value != ((IRenameSyncProblemSolution)_objSolution).NewFilename)
                {
                    ((IRenameSyncProblemSolution)_objSolution).NewFilename = value;
                    onPropertyChanged("NewFilename");
                }
            }
        }
    }

    public class SyncProblemSolutionTempIgnoreViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSolutionTempIgnoreViewModel(ISyncProblemSolution pSolution) : base(pSolution)
        {

        }
    }

    public class SyncProblemSolutionSkipViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSolutionSkipViewModel(ISyncProblemSolution pSolution)
            : base(pSolution)
        {

        }
    }

}
