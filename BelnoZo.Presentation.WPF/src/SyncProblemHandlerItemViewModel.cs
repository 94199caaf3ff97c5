/*
 * A view model for one problem row holds the problem's path, workspace label, file name and type.
 * It exposes localized texts whose keys are built from the problem type or the selected solution
 * type. setPossibleSolutions wraps each incoming ISyncProblemSolution in a view model subclass
 * chosen by its Type. setSuggestedSolution then selects the entry with a matching Type, so it
 * finds something only after the list has been filled. Changing SelectedSolution raises change
 * notifications for it and for the two texts derived from it.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces.Properties;
using IO.Path;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Header and onPropertyChanged come from the base class.
    /// </summary>
    public class SyncProblemHandlerItemViewModel : SyncProblemHandlerItemViewModelBase
    {
        protected IPath _syncProblemPath;
        protected string _strWorkspaceLabel = string.Empty;
        protected string _strFileName;
        /// <summary>
        /// The SyncConflict default never survives, because the only constructor overwrites it with
        /// the type it is given.
        /// </summary>
        protected GUISyncProblemType _enmSyncProblemType = GUISyncProblemType.SyncConflict;
        protected string _strSyncErrorDescription = string.Empty;


        /// <summary>
        /// Starts empty rather than null, so both set methods can loop over it at once;
        /// setPossibleSolutions appends to it instead of replacing it.
        /// </summary>
        private List<SyncProblemSolutionViewModel> _lstSyncProblemSolutions = new List<SyncProblemSolutionViewModel>();
        private SyncProblemSolutionViewModel _objSelectedSolution;

        public SyncProblemHandlerItemViewModel(IPath pSyncProblemPath, string pWorkspaceLabel, string pFileName, string pUnisonFileName, GUISyncProblemType pSyncErrorType)
        {
            _strWorkspaceLabel = pWorkspaceLabel;
            _strFileName = pFileName;

            // Header prefers the unison file name. With pFileName "a.txt" and pUnisonFileName null
            // or "", Header is "a.txt"; with pUnisonFileName "b.txt", it is "b.txt".
            Header = string.IsNullOrEmpty(pUnisonFileName) ? pFileName : pUnisonFileName;

            _enmSyncProblemType = pSyncErrorType;
            _syncProblemPath = pSyncProblemPath;
        }


        public IPath SyncProblemPath
        {
            get
            {
                return _syncProblemPath;
            }
        }

        /// <summary>
        /// The file name given, which Header shows only when no unison file name was given.
        /// </summary>
        public string FileName
        {
            get
            {
                return _strFileName;
            }
        }

        public string WorkspaceLabel
        {
            get
            {
                return _strWorkspaceLabel;
            }
        }

        public GUISyncProblemType SyncProblemTypeEnum
        {
            get
            {
                return _enmSyncProblemType;
            }
        }

        public string SyncErrorType
        {
            get
            {
                // The key is "GUISyncProblemType_" plus the enum member name, so SyncConflict
                // looks up "GUISyncProblemType_SyncConflict".
                return LocalizedStrings.getString("GUISyncProblemType_" + _enmSyncProblemType.ToString());
            }
        }

        public string SyncErrorDescription
        {
            get
            {
                // Uses the same key as SyncErrorType with "_Description" appended.
                return LocalizedStrings.getString("GUISyncProblemType_" + _enmSyncProblemType.ToString() + "_Description");
            }
        }

        public List<SyncProblemSolutionViewModel> PossibleSolutions
        {
            get
            {
                return _lstSyncProblemSolutions;
            }
            // The setter compares references, so assigning the current list raises no
            // notification. Entries added by setPossibleSolutions go into the current list without
            // raising it either.
            set
            {
                if (value != _lstSyncProblemSolutions)
                {
                    _lstSyncProblemSolutions = value;
                    onPropertyChanged("PossibleSolutions");
                }
            }
        }

        public string SelectedSolutionDescription
        {
            get
            {
                // Reads the selected solution's Type, so SelectedSolution must be set first; the
                // key has the form "GUISyncProblemSolutionType_<Type>_Description".
                return LocalizedStrings.getString("GUISyncProblemSolutionType_" + _objSelectedSolution.Type.ToString() + "_Description");
            }
        }

        public string SelectedSolutionType
        {
            get
            {
                return LocalizedStrings.getString("GUISyncProblemSolutionType_" + _objSelectedSolution.Type.ToString());
            }
        }

        public SyncProblemSolutionViewModel SelectedSolution
        {
            get
            {
                return _objSelectedSolution;
            }
            set
            {
                if (value != _objSelectedSolution)
                {
                    _objSelectedSolution = value;
                    // The two localized texts derived from the selection are announced as well, so
                    // bindings to them refresh together with it.
                    onPropertyChanged("SelectedSolution");
                    onPropertyChanged("SelectedSolutionType");
                    onPropertyChanged("SelectedSolutionDescription");
                }
            }
        }

        /// <summary>
        /// Matches by Type, not by object identity. If several entries share the type, the last one
        /// checked stays selected; with no match, the current selection is left as it is.
        /// </summary>
        public void setSuggestedSolution(ISyncProblemSolution pSolution)
        {
            foreach (SyncProblemSolutionViewModel objSolution in _lstSyncProblemSolutions)
            {
                if (objSolution.Type == pSolution.Type)
                {
                    SelectedSolution = objSolution;
                }
            }
        }

        public void setPossibleSolutions(List<ISyncProblemSolution> pSolutions)
        {
            foreach (ISyncProblemSolution objSolution in pSolutions)
            {
                SyncProblemSolutionViewModel objSolutionViewModel = null;
                // Each solution type gets its own view model subclass. RenameFile and RenameLocal
                // cast to IRenameSyncProblemSolution, so those solutions must implement it or an
                // InvalidCastException is thrown. Any other type gets the plain
                // SyncProblemSolutionViewModel.
                switch(objSolution.Type)
                {
                    case GUISyncProblemSolutionType.SkipFile:
                        objSolutionViewModel = new SyncProblemSolutionSkipViewModel(objSolution);

                        break;
                    case GUISyncProblemSolutionType.RenameFile:
                        objSolutionViewModel = new SyncProblemSolutionRenameViewModel((IRenameSyncProblemSolution) objSolution);
                        break;
                    case GUISyncProblemSolutionType.RenameLocal:
                        objSolutionViewModel = new SyncProblemSolutionRenameLocalViewModel((IRenameSyncProblemSolution) objSolution);
                        break;
                    case GUISyncProblemSolutionType.TemporaryIgnoreFile:
                        objSolutionViewModel = new SyncProblemSolutionTempIgnoreViewModel(objSolution);
                        break;
                    case GUISyncProblemSolutionType.DeleteLocal:
                        objSolutionViewModel = new SyncProblemSolutionDeleteLocalViewModel(objSolution);
                        break;
                    case GUISyncProblemSolutionType.DeleteRemote:
                        objSolutionViewModel = new SyncProblemSolutionDeleteRemoteViewModel(objSolution);
                        break;
                    case GUISyncProblemSolutionType.OverwriteLocal:
                        objSolutionViewModel = new SyncProblemSolutionOverwriteLocalViewModel(objSolution);
                        break;
                    case GUISyncProblemSolutionType.OverwriteRemote:
                        objSolutionViewModel = new SyncProblemSolutionOverwriteRemoteViewModel(objSolution);
                        break;
                    default:
                        objSolutionViewModel = new SyncProblemSolutionViewModel(objSolution);
                        break;

                }

                // Entries keep the input order; a second call appends after the entries from the
                // first, since the list is not cleared here.
                _lstSyncProblemSolutions.Add(objSolutionViewModel);
            }
        }
    }
}
