/*
 * A key-value-observable row model for a sync-problem list, with two roles. It is either a
 * workspace group node that holds child rows in an NSMutableArray, or a single problem row with
 * its problem type, the solutions on offer and the chosen one. Labels are localized from enum
 * names with fixed key prefixes and exposed as exported NSString properties. Setters wrap each
 * change in WillChangeValue/DidChangeValue so bound views refresh. A solution picked by its
 * localized label is mapped back to the solution object, which raises a static event.
 * SelectedSyncSolution wraps the chosen solution in a view model specific to its type.
 */
using AppKit;
using Foundation;
using IO.Path;
using Logging;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System;
using System.Collections.Generic;
using Utilities.Date;

namespace BelnoZo.Presentation.macOS
{
    [Register ("SyncProblemHandlerItemViewModel")]
    public class SyncProblemHandlerItemViewModel : NSObject
    {
        #region Properties
        static readonly ILog log = LogManager.GetClassLogger (typeof (SyncProblemHandlerItemViewModel));

        /// <summary>
        /// True only when built by the label-only constructor. Workspace nodes return empty error
        /// and solution text and are never conflicts.
        /// </summary>
        private bool _blnIsWorkspace;
        /// <summary>
        /// The solutions offered for this row. Their order sets the order of SyncSolutionTypes, and
        /// the first label match wins in SetSelectedSolution.
        /// </summary>
        private List<ISyncProblemSolution> _lstSyncSolutions = new List<ISyncProblemSolution> ();
        private NSString _strFileName = new NSString ();
        private GUISyncProblemType _enmSyncProblemType = GUISyncProblemType.Undefined;
        private ISyncProblemSolution _objSelectedSolution;
        /// <summary>
        /// Holds the localized label, not the enum value. SetSelectedSolution maps it back to a
        /// solution by comparing strings.
        /// </summary>
        private NSString _strSelectedSyncSolutionType = new NSString ();

        public GUIFileEvent LocalEventEnum { get; private set; } = GUIFileEvent.Undefined;
        public GUIFileEvent RemoteEventEnum { get; private set; } = GUIFileEvent.Undefined;
        /// <summary>
        /// Preformatted display strings. These defaults remain for rows not built by the conflict
        /// constructor.
        /// </summary>
        protected string _strLocalSize = "0 Bytes";
        protected string _strRemoteSize = "0 Bytes";
        protected string _strLocalDate = "Unknown";
        protected string _strRemoteDate = "Unknown";
        /// <summary>
        /// Child rows of a workspace node, added and removed by the Sync Problem Methods below.
        /// </summary>
        private NSMutableArray _arrSyncProblems = new NSMutableArray ();
        private NSMutableArray _arrSyncSolutionTypes = new NSMutableArray ();

        public delegate void voidEventHandler ();
        /// <summary>
        /// Static, so subscribers hear a selection change from any instance, and no sender is
        /// passed.
        /// </summary>
        new public static event voidEventHandler selectedSolutionChanged;
        #endregion

        #region Constructors
        public SyncProblemHandlerItemViewModel ()
        {
        }

        public SyncProblemHandlerItemViewModel (IntPtr nativePointer) : base (nativePointer)
        {
        }

        /// <summary>
        /// Builds a workspace group node with no solutions, so SelectedSyncSolution returns null
        /// for it.
        /// </summary>
        public SyncProblemHandlerItemViewModel(NSString pWorkspaceLabel)
        {
            Header = pWorkspaceLabel;
            _blnIsWorkspace = true;
        }

        /// <summary>
        /// The suggested solution must be non-null because its Type is read at once. The label
        /// setter already runs SetSelectedSolution and raises the event. The assignment after it
        /// then keeps the exact suggested object even if its label matches nothing in the list.
        /// </summary>
        public SyncProblemHandlerItemViewModel (IPath pSyncProblemPath, string pWorkspaceLabel, NSString pFileName, GUISyncProblemType pSyncErrorType, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution)
        {
            WorkspaceLabel = pWorkspaceLabel;
            Header = pFileName;
            SyncProblemType = pSyncErrorType;
            SyncProblemPath = pSyncProblemPath;
            _blnIsWorkspace = false;
            _lstSyncSolutions = pSyncProblemSolutions;
            SelectedSyncSolutionType = new NSString (LocalizedStrings.getString ("GUISyncProblemSolutionType_" + pSuggestedSyncProblemSolution.Type.ToString ()));
            _objSelectedSolution = pSuggestedSyncProblemSolution;
        }

        /// <summary>
        /// Forces DuplicatedName so that isConflict and the Display*Details flags become true.
        /// Sizes are turned into text once by the converter. A null or empty date falls back to
        /// "Unknown".
        /// </summary>
        public SyncProblemHandlerItemViewModel (IPath pSyncProblemPath, string pWorkspaceLabel, NSString pFileName, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution, GUIFileEvent pLocalEvent, long pLocalSize, string pLocalDate, GUIFileEvent pRemoteEvent, long pRemoteSize, string pRemoteDate)
            : this (pSyncProblemPath, pWorkspaceLabel, pFileName, GUISyncProblemType.DuplicatedName, pSyncProblemSolutions, pSuggestedSyncProblemSolution)
        {
            _strLocalSize = (string)ByteToHumanReadableFormatConverter.Convert(pLocalSize);
            _strRemoteSize = (string)ByteToHumanReadableFormatConverter.Convert(pRemoteSize);

            LocalEventEnum = pLocalEvent;
            RemoteEventEnum = pRemoteEvent;

            _strLocalDate = string.IsNullOrEmpty (pLocalDate) ? "Unknown" : pLocalDate;
            _strRemoteDate = string.IsNullOrEmpty (pRemoteDate) ? "Unknown" : pRemoteDate;
        }
        #endregion

        public IPath SyncProblemPath { get; set; }
        public string WorkspaceLabel { get; private set; }

        #region Getter
        [Export ("isWorkspace")]
        public bool IsWorkspace { get { return _blnIsWorkspace; } }

        [Export ("selectedSyncSolutionType")]
        public NSString SelectedSyncSolutionType
        {
            get { return _strSelectedSyncSolutionType; }
            [Export ("setSelectedSyncSolutionType:")]
            set
            {
                // An equal value causes no notifications, no lookup and no selectedSolutionChanged
                // event.
                if (value != _strSelectedSyncSolutionType)
                {
                    // The description is announced too, because SetSelectedSolution changes the
                    // solution it reads. The Did calls close in reverse order of the Will calls.
                    WillChangeValue ("selectedSyncSolutionDescription");
                    WillChangeValue ("selectedSyncSolutionType");

                    // The previous NSString is disposed on replacement, so no other code should
                    // keep using an instance once it has been replaced.
                    if (_strSelectedSyncSolutionType != null)
                        _strSelectedSyncSolutionType.Dispose ();
                    _strSelectedSyncSolutionType = value;
                    SetSelectedSolution (value);

                    DidChangeValue ("selectedSyncSolutionType");
                    DidChangeValue ("selectedSyncSolutionDescription");
                }
            }
        }

        [Export ("header")]
        public NSString Header
        {
            get { return _strFileName; }
            [Export ("setHeader:")]
            set
            {
                // This setter has no equality check, unlike SelectedSyncSolutionType, so every
                // assignment notifies observers and disposes the old string.
                WillChangeValue ("header");
                if (_strFileName != null)
                    _strFileName.Dispose ();
                _strFileName = value;
                DidChangeValue ("header");
            }
        }

        /// <summary>
        /// True only for problem rows of type DuplicatedName, the type the conflict constructor
        /// sets.
        /// </summary>
        [Export ("isConflict")]
        public bool isConflict { get { return !_blnIsWorkspace && _enmSyncProblemType == GUISyncProblemType.DuplicatedName; } }

        [Export ("localEvent")]
        public NSString LocalEvent { get { return new NSString (LocalizedStrings.getString ("GUIFileEvent_" + LocalEventEnum.ToString ())); } }

        [Export ("localSize")]
        public NSString LocalSize { get { return new NSString (_strLocalSize); } }

        [Export ("localDate")]
        public NSString LocalDate { get { return new NSString (_strLocalDate.Length > 0 ? _strLocalDate : ""); } }

        [Export ("remoteEvent")]
        public NSString RemoteEvent { get { return new NSString (LocalizedStrings.getString ("GUIFileEvent_" + RemoteEventEnum.ToString ())); } }

        [Export ("remoteSize")]
        public NSString RemoteSize { get { return new NSString (_strRemoteSize); } }

        [Export ("remoteDate")]
        public NSString RemoteDate { get { return new NSString (_strRemoteDate ?? "" ); } }

        /// <summary>
        /// A side whose event is Delete has no size or date worth showing, so its details are
        /// hidden.
        /// </summary>
        [Export ("displayRemoteDetails")]
        public bool DisplayRemoteDetails { get { return this.isConflict && RemoteEventEnum != GUIFileEvent.Delete; } }

        [Export ("displayLocalDetails")]
        public bool DisplayLocalDetails { get { return this.isConflict && LocalEventEnum != GUIFileEvent.Delete; } }

        [Export ("syncErrorType")]
        public NSString SyncErrorType
        {
            get
            {
                // Group nodes show an empty type instead of the Undefined label.
                if (IsWorkspace)
                    return new NSString ();

                return new NSString (LocalizedStrings.getString ("GUISyncProblemType_" + _enmSyncProblemType.ToString ()));
            }
        }

        [Export ("syncErrorDescription")]
        public NSString SyncErrorDescription { get { return new NSString (LocalizedStrings.getString ("GUISyncProblemType_" + _enmSyncProblemType + "_Description")); } }

        /// <summary>
        /// Not exported itself, but it notifies the two exported keys whose text is derived from
        /// it.
        /// </summary>
        public GUISyncProblemType SyncProblemType { get { return _enmSyncProblemType; }
            set {
                if (value != _enmSyncProblemType)
                {
                    WillChangeValue ("syncErrorType");
                    WillChangeValue ("syncErrorDescription");
                    _enmSyncProblemType = value;
                    DidChangeValue ("syncErrorDescription");
                    DidChangeValue ("syncErrorType");
                }
            }
        }

        [Export ("selectedSyncSolutionDescription")]
        public NSString SelectedSyncSolutionDescription
        {
            get
            {
                if (IsWorkspace)
                    return new NSString ();

                // Reads _objSelectedSolution.Type without a null check. Problem rows get a
                // selection from their constructor.
                return new NSString (LocalizedStrings.getString ("GUISyncProblemSolutionType_" + _objSelectedSolution.Type + "_Description"));
            }
        }

        /// <summary>
        /// Finds the solution whose localized label equals the given text, and the first match
        /// wins. If nothing matches, the previous selection stays. The event is raised in either
        /// case.
        /// </summary>
        private void SetSelectedSolution (NSString value)
        {
            foreach (ISyncProblemSolution sol in _lstSyncSolutions)
            {
                if (LocalizedStrings.getString ("GUISyncProblemSolutionType_" + sol.Type.ToString ()).Equals (value.ToString ()))
                {
                    _objSelectedSolution = sol;
                    break;
                }
            }
            onSelectedSolutionChanged ();
        }

        /// <summary>
        /// A new wrapper is built on every read. The two rename types are cast to
        /// IRenameSyncProblemSolution, so those solutions must implement it. Any type not listed
        /// falls back to the skip view model. Returns null when nothing is selected.
        /// </summary>
        public SyncProblemSolutionViewModel SelectedSyncSolution
        {
            get
            {
                if (_objSelectedSolution != null)
                {
                    switch (_objSelectedSolution.Type)
                    {
                        case GUISyncProblemSolutionType.RenameRemote:
                            return new SyncProblemRenameSolutionViewModel ((IRenameSyncProblemSolution)_objSelectedSolution);
                        case GUISyncProblemSolutionType.RenameLocal:
                            return new SyncProblemRenameLocalSolutionViewModel ((IRenameSyncProblemSolution)_objSelectedSolution);
                        case GUISyncProblemSolutionType.TemporarilyIgnore:
                            return new SyncProblemTempIgnoreSolutionViewModel (_objSelectedSolution);
                        case GUISyncProblemSolutionType.DeleteLocal:
                            return new SyncProblemDeleteLocalSolutionViewModel (_objSelectedSolution);
                        case GUISyncProblemSolutionType.DeleteRemote:
                            return new SyncProblemDeleteRemoteSolutionViewModel (_objSelectedSolution);
                        case GUISyncProblemSolutionType.OverwriteLocal:
                            return new SyncProblemOverwriteLocalSolutionViewModel (_objSelectedSolution);
                        case GUISyncProblemSolutionType.OverwriteRemote:
                            return new SyncProblemOverwriteRemoteSolutionViewModel (_objSelectedSolution);
                        default:
                            return new SyncProblemSkipSolutionViewModel (_objSelectedSolution);
                    }
                }
                return null;
            }
        }

        private void onSelectedSolutionChanged ()
        {
            if (selectedSolutionChanged != null)
                selectedSolutionChanged();
        }

        [Export ("syncProblems")]
        public NSMutableArray SyncProblems
        {
            get
            {
                return _arrSyncProblems;
            }
            [Export ("setSyncProblems:")]
            set
            {
                WillChangeValue ("syncProblems");
                // Disposes the previous array before storing the new one.
                if (_arrSyncProblems != null)
                    _arrSyncProblems.Dispose ();
                _arrSyncProblems = value;
                DidChangeValue ("syncProblems");
            }
        }

        [Export ("syncSolutionTypes")]
        public NSMutableArray SyncSolutionTypes
        {
            get
            {
                // Rebuilt on each read, in list order. These labels are the values the
                // SelectedSyncSolutionType setter expects back.
                NSMutableArray ret = new NSMutableArray ();
                foreach (ISyncProblemSolution solution in _lstSyncSolutions)
                {
                    ret.Add (new NSString (LocalizedStrings.getString ("GUISyncProblemSolutionType_" + solution.Type.ToString ())));
                }
                return ret;
            }
        }
        #endregion

        #region Sync Problem Methods
        internal void AddItem (SyncProblemHandlerItemViewModel pItem)
        {
            // Mutating the array in place does not announce itself, so the change is wrapped by
            // hand to refresh bindings.
            WillChangeValue ("syncProblems");
            SyncProblems.Add (pItem);
            DidChangeValue ("syncProblems");
        }

        internal void RemoveItem(IPath pSyncProblemPath)
        {
            // The list is used only for its count. The loop runs from the end so a removal does
            // not shift indexes not yet visited. Every entry whose path matches is removed, and
            // each child must have a non-null SyncProblemPath.
            List<SyncProblemHandlerItemViewModel> problemList = GetItems();
            for (int i = problemList.Count - 1; i >= 0; i--)
            {
                if(SyncProblems.GetItem<SyncProblemHandlerItemViewModel>((nuint)i).SyncProblemPath.Equals(pSyncProblemPath))
                {
                    WillChangeValue ("syncProblems");
                    SyncProblems.RemoveObject (i);
                    DidChangeValue ("syncProblems");
                }
            }
        }

        internal void RemoveAll()
        {
            WillChangeValue ("syncProblems");
            SyncProblems.RemoveAllObjects ();
            DidChangeValue ("syncProblems");
        }

        internal List<SyncProblemHandlerItemViewModel> GetItems ()
        {
            List<SyncProblemHandlerItemViewModel> retList = new List<SyncProblemHandlerItemViewModel> ();

            // NSMutableArray indexes are nuint. Each entry is read back as this type, so only rows
            // of this type may be added.
            for (nuint i = 0; i < SyncProblems.Count; i++)
                retList.Add (SyncProblems.GetItem<SyncProblemHandlerItemViewModel> (i));

            return retList;
        }

        internal int ProblemCount ()
        {
            // Convert.ToInt32 throws OverflowException if the count exceeds int.MaxValue.
            return Convert.ToInt32 (SyncProblems.Count);
        }
        #endregion
    }
}
