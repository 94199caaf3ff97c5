/*
 * Drives the lock dialog that is loaded from the "LockItem" nib and exposes it through ILockItem.
 * After the nib loads, AwakeFromNib fills the static labels. Callers then push in the header, the
 * file-or-folder kind and the duration choices through the Set methods. Each value lands in an
 * exported property whose setter raises key-value change notifications, so nib bindings redraw.
 * The duration combo box and durationValues are filled side by side, and a selection change copies
 * the matching key into duration, which GetDuration returns.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
    [Register("LockItemController")]
    public partial class LockItemController : BaseWindowController,  ILockItem
    {
        #region Private properties

        /// <summary>
        /// Holds the keys of the intervals passed to SetTimeIntervals, at the same positions as the
        /// combo box rows, so a selected row index maps straight to its key.
        /// </summary>
        List<Int32> durationValues = new List<Int32>();


        /// <summary>
        /// Holds the key of the currently selected interval; it stays 0 until the combo box
        /// selection-changed handler has run.
        /// </summary>
        private Int32 duration;
        /// <summary>
        /// These fields back the exported properties below; each NSString held here is disposed by
        /// its property setter when a different value replaces it.
        /// </summary>
        private NSString _strActionName;
        private NSString _strHeaderName;
        private NSString _strHeaderPath;
        private bool _IsFile;
        private NSString _strFileName;
        private NSString _strFilePathName;
        private NSString _strDurationName;
        private NSString _strCancelName;
        private NSString _strLockName;
        private NSString _strWhatIsLockingName;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public LockItemController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public LockItemController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public LockItemController() : base("LockItem")
        {
        }

        #endregion

        #region Public Events

        public event ClickEventHandler LockClicked;
        public event ClickEventHandler CancelClicked;
        public event ClickEventHandler WhatIsLockingInfoClicked;

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes button titles through the btnLock and btnCancel outlets, so it needs the nib
        /// loaded and its outlets connected; AwakeFromNib is where it runs by default.
        /// </summary>
        public void SetLocalization()
        {
            // Unlike SetIsFile, this assigns the lock-action string unformatted, so any
            // placeholder in it shows as is until SetIsFile runs.
            this.ActionName = new NSString(LocalizedStrings.Locking_ActionLock);
            this.FileName = new NSString(LocalizedStrings.Locking_Name);
            this.FilePathName = new NSString(LocalizedStrings.Locking_Path);
            this.DurationName = new NSString(LocalizedStrings.Locking_Duration);
            this.btnLock.Title = new NSString(LocalizedStrings.Locking_BtnLock);
            this.btnCancel.Title = new NSString(LocalizedStrings.btnCancel);
            this.WhatIsLockingName = new NSString(LocalizedStrings.Locking_Info_Link);
        }

        #endregion

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Because this rewrites ActionName, SetIsFile has to be called after the nib has
            // loaded, or its formatted title is overwritten here by the unformatted template.
            this.SetLocalization();
        }

        #endregion

        #region ILockItem implementations

        public void SetHeaderName(string headerPath)
        {
            HeaderName = new NSString(headerPath);
        }

        public void SetHeaderPath(string headerPath)
        {
            HeaderPath = new NSString(headerPath);
        }

        public void SetIsFile(bool value)
        {
            this.IsFile = value;
            // Picks the localized word for a file or a folder; String.Format with no arguments
            // only collapses doubled braces, and a {0} placeholder in either string would throw
            // FormatException.
            var strIsFile = this.IsFile ? String.Format(LocalizedStrings.Locking_IsFile) : String.Format(LocalizedStrings.Locking_IsFolder);
            // The chosen word fills {0} of the lock-action template, e.g. a template "Lock {0}"
            // with the word "folder" gives "Lock folder".
            var strLock = String.Format(LocalizedStrings.Locking_ActionLock, strIsFile);
            this.ActionName = new NSString(strLock);
        }

        /// <summary>
        /// Fills the duration combo box from intervals, showing each value and storing its key,
        /// then selects the row at index; index is a row position, not a key.
        /// </summary>
        public void SetTimeIntervals(Dictionary<Int32, String> intervals, Int32 index)
        {
            var position = 0;
            // The combo items and durationValues are cleared together so the key lookup stays aligned.
            this.cbDurations.RemoveAll();
            this.durationValues.Clear();
            // Rows and keys are appended in the dictionary's enumeration order, so row n of the
            // combo matches durationValues[n]; e.g. {30:"30 min", 60:"1 hour"} gives rows "30
            // min","1 hour" and keys [30, 60].
            foreach (KeyValuePair<Int32, String> tmps in intervals)
            {
                this.cbDurations.Insert(new NSString(tmps.Value), position++);
                this.durationValues.Add(tmps.Key);
            }

            this.cbDurations.SelectionChanged += CbDurations_SelectionChanged;
            this.cbDurations.Editable = false;
            this.cbDurations.SelectItem(index);
        }

        /// <summary>
        /// Maps the selected row to its interval key; with keys [30, 60], selecting row 1 stores 60
        /// in duration.
        /// </summary>
        void CbDurations_SelectionChanged(object sender, EventArgs e)
        {
            var index = Convert.ToInt32(this.cbDurations.SelectedIndex.ToString());
            this.duration = this.durationValues[index];
        }

        /// <summary>
        /// Returns the key of the last selected interval, or 0 if no selection change has been
        /// handled yet.
        /// </summary>
        public int GetDuration()
        {
            return this.duration;
        }

        #endregion

        #region Public Properties

        // Must have this to setup the Title
        [Export("headerName")]
        public NSString HeaderName
        {
            get { return this._strHeaderName; }
            set
            {
                // Equal values are ignored, which also keeps the setter from disposing the string
                // it already holds.
                if (value != this._strHeaderName)
                {
                    // WillChangeValue and DidChangeValue bracket the assignment with the same key
                    // as the Export name, so key-value observers such as nib bindings see the
                    // change.
                    WillChangeValue("headerName");
                    // The controller owns every assigned NSString: the old one is disposed before
                    // the new one is stored, so callers must not keep using a string after it has
                    // been replaced.
                    if (this._strHeaderName != null)
                        this._strHeaderName.Dispose();
                    this._strHeaderName = value;
                    DidChangeValue("headerName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("headerPath")]
        public NSString HeaderPath
        {
            get { return this._strHeaderPath; }
            set
            {
                if (value != this._strHeaderPath)
                {
                    WillChangeValue("headerPath");
                    if (this._strHeaderPath != null)
                        this._strHeaderPath.Dispose();
                    this._strHeaderPath = value;
                    DidChangeValue("headerPath");
                }
            }
        }

        // Must have this to setup the Title
        [Export("isFile")]
        public bool IsFile
        {
            get { return this._IsFile; }
            set
            {
                if (value != this._IsFile)
                {
                    WillChangeValue("isFile");
                    this._IsFile = value;
                    DidChangeValue("isFile");
                }
            }
        }

        // Must have this to setup the Title
        [Export("actionName")]
        public NSString ActionName
        {
            get { return this._strActionName; }
            set
            {
                if (value != this._strActionName)
                {
                    WillChangeValue("actionName");
                    if (this._strActionName != null)
                        this._strActionName.Dispose();
                    this._strActionName = value;
                    DidChangeValue("actionName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("fileName")]
        public NSString FileName
        {
            get { return this._strFileName; }
            set
            {
                if (value != this._strFileName)
                {
                    WillChangeValue("fileName");
                    if (this._strFileName != null)
                        this._strFileName.Dispose();
                    this._strFileName = value;
                    DidChangeValue("fileName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("filePathName")]
        public NSString FilePathName
        {
            get { return this._strFilePathName; }
            set
            {
                if (value != this._strFilePathName)
                {
                    WillChangeValue("filePathName");
                    if (this._strFilePathName != null)
                        this._strFilePathName.Dispose();
                    this._strFilePathName = value;
                    DidChangeValue("filePathName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("durationName")]
        public NSString DurationName
        {
            get { return this._strDurationName; }
            set
            {
                if (value != this._strDurationName)
                {
                    WillChangeValue("durationName");
                    if (this._strDurationName != null)
                        this._strDurationName.Dispose();
                    this._strDurationName = value;
                    DidChangeValue("durationName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("cancelName")]
        public NSString CancelName
        {
            // CancelName and LockName follow the same pattern; the visible button titles are
            // instead written straight to the outlets in SetLocalization.
            get { return this._strCancelName; }
            set
            {
                if (value != this._strCancelName)
                {
                    WillChangeValue("cancelName");
                    if (this._strCancelName != null)
                        this._strCancelName.Dispose();
                    this._strCancelName = value;
                    DidChangeValue("cancelName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("lockName")]
        public NSString LockName
        {
            get { return this._strLockName; }
            set
            {
                if (value != this._strLockName)
                {
                    WillChangeValue("lockName");
                    if (this._strLockName != null)
                        this._strLockName.Dispose();
                    this._strLockName = value;
                    DidChangeValue("lockName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("whatIsLockingName")]
        public NSString WhatIsLockingName
        {
            get { return this._strWhatIsLockingName; }
            set
            {
                if (value != this._strWhatIsLockingName)
                {
                    WillChangeValue("whatIsLockingName");
                    if (this._strWhatIsLockingName != null)
                        this._strWhatIsLockingName.Dispose();
                    this._strWhatIsLockingName = value;
                    DidChangeValue("whatIsLockingName");
                }
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// The nib button is wired to the selector string in Action, not to the C# method name, so
        /// only that string has to stay in step with the nib connection.
        /// </summary>
        [Action("btnLockClicked:")]
        void btnOKClicked(NSObject sender)
        {
            // Skips raising the event when nothing has subscribed, since invoking a null event
            // delegate throws NullReferenceException.
            if (this.LockClicked != null)
            {
                this.LockClicked();
            }
        }

        [Action("btnCancelClicked:")]
        void btnCancelClicked(NSObject sender)
        {
            if (this.CancelClicked != null)
            {
                this.CancelClicked();
            }
        }

        [Action("btnWhatIsLocking:")]
        void btnWhatIsLocking(NSObject sender)
        {
            if (this.WhatIsLockingInfoClicked != null)
            {
                this.WhatIsLockingInfoClicked();
            }
        }

        #endregion
    }
}
