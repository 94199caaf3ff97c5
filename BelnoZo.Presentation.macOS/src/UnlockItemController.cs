/*
 * Drives the unlock dialog that is loaded from the "UnlockItem" nib and exposes it through
 * IUnlockItem. AwakeFromNib fills the static labels and button titles. Callers then supply the
 * header, the lock owner, the device and expiration text, the auto-unlock flag and the
 * file-or-folder kind through the Set methods. Each value lands in an exported property whose
 * setter raises key-value change notifications for nib bindings and disposes the NSString it
 * replaces. Button actions from the nib are forwarded as parameterless events.
 */
using System;

using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
    [Register("UnlockItemController")]
    public partial class UnlockItemController : BaseWindowController, IUnlockItem
    {
        #region Private properties

        /// <summary>
        /// These fields back the exported properties; the string fields own their NSString, and the
        /// setters dispose the old one on replacement.
        /// </summary>
        private NSString _strActionName;
        private NSString _strHeaderName;
        private NSString _strHeaderPath;
        private NSString _strLockExprDate;
        private NSString _strLockedBy;
        private NSString _strLockedOn;
        /// <summary>
        /// Backs AutoUnlock; it is a plain bool, so its setter only raises change notifications.
        /// </summary>
        private bool _blnAutoUnlock;
        private bool _IsFile;
        private NSString _strFileName;
        private NSString _strFilePathName;
        private NSString _strExprDateName;
        private NSString _strLockedByName;
        private NSString _strDeviceName;
        private NSString _strCancelName;
        private NSString _strUnlockName;
        private NSString _strWhatIsLockingName;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public UnlockItemController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public UnlockItemController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public UnlockItemController() : base("UnlockItem")
        {
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised from the nib actions at the end of the file; handlers receive no arguments.
        /// </summary>
        public event ClickEventHandler UnlockClicked;
        public event ClickEventHandler CancelClicked;
        public event ClickEventHandler WhatIsLockingInfoClicked;

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes button titles through the btnUnlock and btnCancel outlets, so it must run after
        /// the nib has connected them, as AwakeFromNib does.
        /// </summary>
        public void SetLocalization()
        {
            // The unlock-action template is assigned unformatted here; SetIsFile replaces it with
            // the version that has the file or folder word inserted.
            this.ActionName = new NSString(LocalizedStrings.Locking_ActionUnlock);
            this.FileName = new NSString(LocalizedStrings.Locking_Name);
            this.FilePathName = new NSString(LocalizedStrings.Locking_Path);
            // These are captions only; LockedBy, LockedOn and LockExprDate hold the values passed
            // in by SetLockOwner, SetLockLocation and SetExpirationDate.
            this.LockedByName = new NSString(LocalizedStrings.Locking_LockedBy);
            this.DeviceName = new NSString(LocalizedStrings.Locking_LockedOn);
            this.ExprDateName = new NSString(LocalizedStrings.Locking_LockedExp);
            this.btnUnlock.Title = new NSString(LocalizedStrings.Locking_BtnUnlock);
            this.btnCancel.Title = new NSString(LocalizedStrings.btnCancel);
            this.WhatIsLockingName = new NSString(LocalizedStrings.Locking_Info_Link);
        }

        #endregion


        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Because SetLocalization rewrites ActionName, SetIsFile has to be called after the
            // nib has loaded, or its formatted title is overwritten here.
            this.SetLocalization();
        }

        #endregion

        #region IUnlockItem implementations

        /// <summary>
        /// Only updates the exported autoUnlock flag; nothing in this class acts on it beyond
        /// notifying bindings.
        /// </summary>
        public void SetAutoUnlock(bool unlock)
        {
            this.AutoUnlock = unlock;
        }

        public void SetHeaderName(string headerPath)
        {
            // The new NSString replaces the previous header name, which the setter disposes.
            HeaderName = new NSString(headerPath);
        }

        public void SetHeaderPath(string headerPath)
        {
            HeaderPath = new NSString(headerPath);
        }

        public void SetLockOwner(string ownner)
        { 
            // Stored as LockedBy; the setter disposes the earlier owner string, if any.
            LockedBy = new NSString(ownner);
        }

        public void SetLockLocation(string location)
        { 
            LockedOn = new NSString(location);
        }

        /// <summary>
        /// The date arrives as display text; no parsing or formatting happens here.
        /// </summary>
        public void SetExpirationDate(string date)
        { 
            LockExprDate = new NSString(date);
        }

        public void SetIsFile(bool value)
        {
            // IsFile is set first so the conditional below reads the new value.
            this.IsFile = value;
            // String.Format with no arguments leaves the localized file or folder word as is,
            // except that doubled braces collapse.
            var strIsFile = this.IsFile ? String.Format(LocalizedStrings.Locking_IsFile) : String.Format(LocalizedStrings.Locking_IsFolder);
            // The word fills {0} of the unlock template, e.g. a template "Unlock {0}" with "file"
            // gives "Unlock file".
            var strLock = String.Format(LocalizedStrings.Locking_ActionUnlock, strIsFile);
            this.ActionName = new NSString(strLock);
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
                // Equal values skip both the notifications and the disposal, so reassigning the
                // current string does not dispose it.
                if (value != this._strHeaderName)
                {
                    // The key passed to WillChangeValue and DidChangeValue must match the Export
                    // name, or observers bound to "headerName" would not refresh.
                    WillChangeValue("headerName");
                    // The controller owns the assigned NSString: the previous one is disposed
                    // here, so callers must not keep using a string after it has been replaced.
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
        [Export("lockExprDate")]
        public NSString LockExprDate
        {
            // Holds the expiration text from SetExpirationDate and follows the same
            // notify-then-dispose pattern as HeaderName.
            get { return this._strLockExprDate; }
            set
            {
                if (value != this._strLockExprDate)
                {
                    WillChangeValue("lockExprDate");
                    if (this._strLockExprDate != null)
                        this._strLockExprDate.Dispose();
                    this._strLockExprDate = value;
                    DidChangeValue("lockExprDate");
                }
            }
        }

        // Must have this to setup the Title
        [Export("lockedBy")]
        public NSString LockedBy
        {
            // Holds the owner text from SetLockOwner.
            get { return this._strLockedBy; }
            set
            {
                if (value != this._strLockedBy)
                {
                    WillChangeValue("lockedBy");
                    if (this._strLockedBy != null)
                        this._strLockedBy.Dispose();
                    this._strLockedBy = value;
                    DidChangeValue("lockedBy");
                }
            }
        }

        // Must have this to setup the Title
        [Export("lockedOn")]
        public NSString LockedOn
        {
            // Holds the location text from SetLockLocation.
            get { return this._strLockedOn; }
            set
            {
                if (value != this._strLockedOn)
                {
                    WillChangeValue("lockedOn");
                    if (this._strLockedOn != null)
                        this._strLockedOn.Dispose();
                    this._strLockedOn = value;
                    DidChangeValue("lockedOn");
                }
            }
        }

        // Must have this to setup the State
        [Export("autoUnlock")]
        public bool AutoUnlock
        {
            // Bool state bound as "autoUnlock" and set through SetAutoUnlock.
            get { return this._blnAutoUnlock; }
            set
            {
                if (value != this._blnAutoUnlock)
                {
                    WillChangeValue("autoUnlock");
                    this._blnAutoUnlock = value;
                    DidChangeValue("autoUnlock");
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
            // Written by both SetLocalization and SetIsFile; whichever runs last decides the shown
            // text.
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
        [Export("exprDateName")]
        public NSString ExprDateName
        {
            get { return this._strExprDateName; }
            set
            {
                if (value != this._strExprDateName)
                {
                    WillChangeValue("exprDateName");
                    if (this._strExprDateName != null)
                        this._strExprDateName.Dispose();
                    this._strExprDateName = value;
                    DidChangeValue("exprDateName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("lockedByName")]
        public NSString LockedByName
        {
            get { return this._strLockedByName; }
            set
            {
                if (value != this._strLockedByName)
                {
                    WillChangeValue("lockedByName");
                    if (this._strLockedByName != null)
                        this._strLockedByName.Dispose();
                    this._strLockedByName = value;
                    DidChangeValue("lockedByName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("deviceName")]
        public NSString DeviceName
        {
            get { return this._strDeviceName; }
            set
            {
                if (value != this._strDeviceName)
                {
                    WillChangeValue("deviceName");
                    if (this._strDeviceName != null)
                        this._strDeviceName.Dispose();
                    this._strDeviceName = value;
                    DidChangeValue("deviceName");
                }
            }
        }

        // Must have this to setup the Title
        [Export("cancelName")]
        public NSString CancelName
        {
            // CancelName and UnlockName follow the same pattern; the visible button titles are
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
        [Export("unlockName")]
        public NSString UnlockName
        {
            get { return this._strUnlockName; }
            set
            {
                if (value != this._strUnlockName)
                {
                    WillChangeValue("unlockName");
                    if (this._strUnlockName != null)
                        this._strUnlockName.Dispose();
                    this._strUnlockName = value;
                    DidChangeValue("unlockName");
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
        /// The nib is wired to the selector string in Action, so that string, not the C# method
        /// name, must stay in step with the nib connection.
        /// </summary>
        [Action("btnInlockClicked:")]
        void btnOKClicked(NSObject sender)
        {
            // Skips the call when nothing is subscribed, since invoking a null event delegate
            // throws NullReferenceException.
            if (this.UnlockClicked != null)
            {
                this.UnlockClicked();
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

        /// <summary>
        /// The info link forwards to WhatIsLockingInfoClicked the same way and does nothing when no
        /// handler is attached.
        /// </summary>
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
