/*
 * View models for the sync-problem UI, one per solution type, each wrapping an
 * ISyncProblemSolution, plus a bindable model for quick-ignore patterns. The abstract base stores
 * the wrapped solution, forwards its Type and disposes its view outlet with itself. The two rename
 * variants load a nib with this instance as owner. Each exposes the new file name as a string and
 * as an observable NSString, and both write through to the wrapped rename solution.
 * QuickIgnoresViewModel keeps a pattern and an int active flag for bindings and reports each
 * active change through quickIgnoreChanged.
 */
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using System;
using Utilities.Environment;

namespace BelnoZo.Presentation.macOS
{
    [Register ("SyncProblemSolutionViewModel")]
    public abstract class SyncProblemSolutionViewModel : NSObject, ISyncProblemSolution {

        /// <summary>
        /// Set once. Type forwards to it on every read, so it must not be null.
        /// </summary>
        public SyncProblemSolutionViewModel(ISyncProblemSolution syncProblemHandler)
        {
            this.Solution = syncProblemHandler;
        }

        public ISyncProblemSolution Solution { get; private set; }

        public GUISyncProblemSolutionType Type => Solution.Type;

        [Outlet ("view")]
        public NSView View { get; set; }
        /// <summary>
        /// The view is released only on explicit disposal, before the base cleanup runs.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing) {
                this.SafeDispose (View);
            }
            base.Dispose (disposing);
        }
    }

    /// <summary>
    /// Adds nothing to the base. Only its type differs, and SelectedSyncSolution picks it by
    /// solution type.
    /// </summary>
    [Register ("SyncProblemDeleteLocalSolutionViewModel")]
    public class SyncProblemDeleteLocalSolutionViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemDeleteLocalSolutionViewModel (ISyncProblemSolution pSolution) : base (pSolution)
        {

        }

    }

    [Register ("SyncProblemDeleteRemoteSolutionViewModel")]
    public class SyncProblemDeleteRemoteSolutionViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemDeleteRemoteSolutionViewModel (ISyncProblemSolution pSolution) : base (pSolution)
        {

        }

    }

    [Register ("SyncProblemOverwriteLocalSolutionViewModel")]
    public class SyncProblemOverwriteLocalSolutionViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemOverwriteLocalSolutionViewModel (ISyncProblemSolution pSolution) : base (pSolution)
        {

        }

    }

    [Register ("SyncProblemOverwriteRemoteSolutionViewModel")]
    public class SyncProblemOverwriteRemoteSolutionViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemOverwriteRemoteSolutionViewModel (ISyncProblemSolution pSolution) : base (pSolution)
        {

        }

    }

    [Register ("SyncProblemRenameLocalSolutionViewModel")]
    public class SyncProblemRenameLocalSolutionViewModel : SyncProblemSolutionViewModel, IRenameSyncProblemSolution
    {
        #region Constructor
        /// <summary>
        /// Loads "SyncProblemRenameLocalSolution" with this instance as owner, so the nib's outlets
        /// and bindings connect to it during construction.
        /// </summary>
        public SyncProblemRenameLocalSolutionViewModel (IRenameSyncProblemSolution pSolution) : base (pSolution)
        {
            NSBundle.LoadNib("SyncProblemRenameLocalSolution", this);
        }

        #endregion

        #region Constructor loaded from NIB
        // Nib calls this
        [Export ("awakeFromNib")]
        public void awakeFromNib ()
        {
        }

        #endregion

        /// <summary>
        /// Casts on each access, so the wrapped solution must implement IRenameSyncProblemSolution.
        /// </summary>
        public IRenameSyncProblemSolution RenameSolution => (IRenameSyncProblemSolution)Solution;

        /// <summary>
        /// The string setter goes through the NSString setter, so observers of "newFileName" are
        /// notified whichever property is used.
        /// </summary>
        public string NewFilename
        {
            get { return RenameSolution.NewFilename; }
            set { NewFileName = new NSString(value); }
        }

        [Export ("newFileName")]
        public NSString NewFileName
        {
            // Reads through to the wrapped solution each time and returns a new NSString.
            get { return new NSString(NewFilename); }
            [Export ("setNewFileName:")]
            set
            {
                WillChangeValue ("newFileName");
                // The NSString value is converted to a .NET string before it is stored on the
                // wrapped solution.
                RenameSolution.NewFilename = (String)value;
                DidChangeValue ("newFileName");
            }
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing) {
                this.SafeDispose (NewFileName);
            }
            base.Dispose (disposing);
        }
    }

    [Register ("SyncProblemRenameSolutionViewModel")]
    public class SyncProblemRenameSolutionViewModel : SyncProblemSolutionViewModel, IRenameSyncProblemSolution
    {
        #region Constructor
        /// <summary>
        /// Built by SelectedSyncSolution for RenameRemote. It is the same as the local variant
        /// except for the nib it loads.
        /// </summary>
        public SyncProblemRenameSolutionViewModel (IRenameSyncProblemSolution pSolution)
            : base (pSolution)
        {
            NSBundle.LoadNib("SyncProblemRenameSolution", this);
        }

        #endregion

        #region Constructor loaded from NIB
        // Nib calls this
        [Export ("awakeFromNib")]
        public void awakeFromNib ()
        {
        }

        #endregion

        public IRenameSyncProblemSolution RenameSolution => (IRenameSyncProblemSolution)Solution;

        public string NewFilename
        {
            get { return RenameSolution.NewFilename; }
            set { NewFileName = new NSString(value); }
        }

        [Export ("newFileName")]
        public NSString NewFileName
        {
            get { return new NSString(NewFilename); }
            [Export ("setNewFileName:")]
            set
            {
                WillChangeValue ("newFileName");
                RenameSolution.NewFilename = (String)value;
                DidChangeValue ("newFileName");
            }
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing) {
                this.SafeDispose (NewFileName);
            }
            base.Dispose (disposing);
        }
    }

    /// <summary>
    /// Also the default wrapper for solution types that SelectedSyncSolution does not list.
    /// </summary>
    [Register ("SyncProblemSkipSolutionViewModel")]
    public class SyncProblemSkipSolutionViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemSkipSolutionViewModel (ISyncProblemSolution pSolution) : base (pSolution)
        {

        }
    }

    [Register ("SyncProblemTempIgnoreSolutionViewModel")]
    public class SyncProblemTempIgnoreSolutionViewModel : SyncProblemSolutionViewModel
    {
        public SyncProblemTempIgnoreSolutionViewModel (ISyncProblemSolution pSolution) : base (pSolution)
        {

        }
    }

    [Register ("QuickIgnoresViewModel")]
    public class QuickIgnoresViewModel : NSObject
    {
        #region Constructor
        public QuickIgnoresViewModel ()
        {
        }

        public QuickIgnoresViewModel (IntPtr nativePointer) : base (nativePointer)
        {
        }

        /// <summary>
        /// The flag is stored as 1 or 0 because the exported Active property is an int.
        /// </summary>
        public QuickIgnoresViewModel(NSString pPattern, bool pActive)
        {
            Pattern = pPattern;
            _intActive = pActive ? 1 : 0;
        }
        #endregion

        #region Events
        /// <summary>
        /// Receives the pattern as a string and whether Active equals 1.
        /// </summary>
        public event genericEventHandler<string, bool> quickIgnoreChanged;
        #endregion

        #region Properties
        NSString _strPattern = new NSString ();
        int  _intActive;

        [Export ("pattern")]
        public NSString Pattern
        {
            get { return _strPattern; }
            [Export ("setPattern:")]
            set
            {
                if (value != _strPattern)
                {
                    WillChangeValue ("pattern");
                    if (_strPattern != null)
                        _strPattern.Dispose ();
                    _strPattern = value;
                    DidChangeValue ("pattern");
                }
            }
        }

        [Export ("active")]
        public int Active
        {
            get { return _intActive; }
            [Export ("setActive:")]
            set
            {
                // Observers are notified only when the value changes.
                if (value != _intActive)
                {
                    WillChangeValue ("active");
                    _intActive = value;
                    DidChangeValue ("active");
                }

                // Raised on every set, even an unchanged one. Setting 1 twice gives one
                // notification pair but two events. Any value other than 1, such as 2, is reported
                // as inactive.
                if (quickIgnoreChanged != null)
                    quickIgnoreChanged ((string)_strPattern, _intActive == 1);
            }
        }
        #endregion

        /// <summary>
        /// The pattern string is disposed only on explicit disposal.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing) {
                this.SafeDispose (_strPattern);
            }
            base.Dispose (disposing);
        }
    }
}
