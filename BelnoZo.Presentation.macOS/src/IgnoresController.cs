/*
 * Drives an ignore-pattern dialog that keeps a list of QuickIgnoresViewModel rows bound as
 * quickignores, the pattern being edited as quickignore, and a quickignoreincollection flag for
 * whether that pattern matches a row. setQuickIgnores turns a pattern-to-flag dictionary into view
 * models and forwards each row's change event as quickIgnoreStatusChanged. Selecting a single row
 * copies its pattern into QuickIgnore, and the browse button fills it with a path made relative to
 * the root from setInitialBrowsePath. The buttons raise add, delete, OK and cancel events; the
 * list changes only when the caller supplies new data through setQuickIgnores.
 */
using System;
using Foundation;
using AppKit;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using System.IO;

namespace BelnoZo.Presentation.macOS {
    [Register ("IgnoresController")]
    public class IgnoresController : BaseWindowController, IIgnores, IForm {

        #region Private Variables
        private NSMutableArray _arrQuickIgnores = new NSMutableArray ();
        /// <summary>
        /// Holds the array most recently built by setQuickIgnores, which is also handed to
        /// QuickIgnores and so becomes the bound list.
        /// </summary>
        private NSMutableArray arrQuickIgnores;
        private NSIndexSet _idxSelectedQuickIgnore = new NSIndexSet ();
        private NSString _strWorkspaceLabel = new NSString ();
        /// <summary>
        /// Refers to the last view model created in setQuickIgnores; earlier rows are reachable
        /// only through the array.
        /// </summary>
        private QuickIgnoresViewModel vwmQuickIgnore;
        private NSString strKey;
        private NSString _strQuickIgnore = new NSString ();
        /// <summary>
        /// Root of the browse dialog and the prefix removed from chosen paths; empty until
        /// setInitialBrowsePath is called.
        /// </summary>
        private NSString _strPath = new NSString ();
        private bool _blnQuickIgnoreInCollection;
        #endregion


        #region Constructors
        // Called when created from unmanaged code
        public IgnoresController (IntPtr handle) : base (handle) {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public IgnoresController (NSCoder coder) : base (coder) {
        }

        // Call to load from the XIB/NIB file
        public IgnoresController () : base ("Ignores") {
        }
        #endregion


        //strongly typed window accessor
        public new Ignores Window {
            get {
                return (Ignores)base.Window;
            }
        }

        public override void AwakeFromNib () {
            base.AwakeFromNib();
        }

        #region Actions
        [Action ("btnAddQuickIgnoreClicked:")]
        void AddQuickIgnoreClicked (NSObject sender) {
            // An empty or null pattern is not passed on, so adding blank entries is blocked here.
            if ((this.addQuickIgnoreClicked != null) && (!string.IsNullOrEmpty (this.QuickIgnore))) {
                this.addQuickIgnoreClicked (this.QuickIgnore);
            }
        }

        [Action ("btnBrowseQuickIgnoresClicked:")]
        void BrowseQuickIgnoresClicked (NSObject sender) {
            NSOpenPanel openPanel = NSOpenPanel.OpenPanel;
            NSString strCaption = new NSString ();
            // The panel opens in _strPath with an empty file name; any other button than OK leaves
            // QuickIgnore unchanged.
            if (openPanel.RunModal (_strPath, strCaption) == (int)NSPanelButtonType.Ok) {
                string pattern = openPanel.Filename;
                // A chosen path under the root loses the root prefix, e.g. root "/proj" and
                // "/proj/bin/a.o" give "/bin/a.o", then "bin/a.o" after the separator strip below;
                // a path outside the root keeps only its file name, e.g. "/tmp/x.log" gives
                // "x.log". With the default empty root every path takes the first branch and only
                // the leading separator is removed.
                if (pattern.StartsWith (this._strPath, StringComparison.Ordinal)) {
                    pattern = pattern.Remove (0, (int)this._strPath.Length);
                } else {
                    pattern = Path.GetFileName (pattern);
                }
                if (pattern.StartsWith (Path.DirectorySeparatorChar.ToString (), StringComparison.Ordinal)) {
                    pattern = pattern.Remove (0, 1);
                }
                this.QuickIgnore = new NSString (pattern);
            }
        }

        [Action ("btnCancelClicked:")]
        void CancelClicked (NSObject sender) {
            if (this.cancelClicked != null) {
                this.cancelClicked ();
            }
        }

        [Action ("btnOKClicked:")]
        void OkClicked (NSObject sender) {
            if (this.okClicked != null) {
                this.okClicked ();
            }
        }

		[Action ("btnDeleteQuickIgnoreClicked:")]
		void DeleteClicked (NSObject sender)
		{
            if (this.deleteQuickIgnoreClicked != null) {
                this.deleteQuickIgnoreClicked (this.QuickIgnore);
                // Clearing the field after deleting also clears QuickIgnoreInCollection through
                // the QuickIgnore setter.
                this.QuickIgnore = new NSString ();
            }
		}
		

        [Outlet]
        NSArrayController QuickIgnoresArrayController { get; set; }
        #endregion

        #region Public Events
        public event ClickEventHandler okClicked;

        public event ClickEventHandler cancelClicked;

        public event genericEventHandler<string> addQuickIgnoreClicked;

        public event genericEventHandler<string> deleteQuickIgnoreClicked;

        public event genericEventHandler<string, bool> quickIgnoreStatusChanged;
        #endregion

        #region Public Methods
        /// <summary>
        /// Rows are built in the dictionary's enumeration order, each subscribed so its change
        /// reaches quickIgnoreStatusChanged. The outer Will/Did pairs wrap the whole rebuild, and
        /// the QuickIgnores setter disposes the previous array.
        /// </summary>
        public void setQuickIgnores (Dictionary<string, bool> pValue) {
            this.arrQuickIgnores = new NSMutableArray ();
            this.WillChangeValue ("quickignore");
            this.WillChangeValue ("quickignores");
            this.WillChangeValue ("quickignoreincollection");
            foreach (KeyValuePair<string, bool> kvp in pValue) {
                this.vwmQuickIgnore = new QuickIgnoresViewModel (new NSString (kvp.Key), kvp.Value);
                this.vwmQuickIgnore.quickIgnoreChanged += new genericEventHandler<string, bool> (vwmQuickIgnore_quickIgnoreChanged);
                this.arrQuickIgnores.Add (this.vwmQuickIgnore);
            }
            this.QuickIgnores = this.arrQuickIgnores;
            // Repeats the setter's rule: the flag is true whenever any row exists, regardless of
            // the pattern being edited.
            if (this.arrQuickIgnores.Count > 0) {
                this.QuickIgnoreInCollection = true;
            } else {
                this.QuickIgnoreInCollection = false;
            }
            this.DidChangeValue ("quickignore");
            this.DidChangeValue ("quickignores");
            this.DidChangeValue ("quickignoreincollection");
        }

        public void setWorkspaceLabel (string pValue) {
            this.WorkspaceLabel = new NSString (pValue);
        }

        public void setInitialBrowsePath (string pValue) {
            // Replaced directly without KVO notification, since the root is only read when the
            // browse button is clicked.
            this._strPath = new NSString (pValue);
        }

        public void setQuickIgnore(string pValue) {
            this.QuickIgnore = new NSString(pValue);
            // Forces the flag to true after the QuickIgnore setter may have set it false because
            // no row matched.
            this.QuickIgnoreInCollection = true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Relays a row's pattern and new flag to the controller's own subscribers; nothing happens
        /// when none are attached.
        /// </summary>
        private void vwmQuickIgnore_quickIgnoreChanged (string arg1, bool arg2) {
            if (this.quickIgnoreStatusChanged != null) {
                this.quickIgnoreStatusChanged (arg1, arg2);
            }
        }
        #endregion

        #region Properties

		#region WorkspaceLabel
		[Export("workspacelabel")]
		public NSString WorkspaceLabel
		{
			get
			{
				return this._strWorkspaceLabel;
			}
			[Export("setWorkspacelabel:")]
			set
			{
				if (value != this._strWorkspaceLabel)
				{
					this.WillChangeValue("workspacelabel");
					if (this._strWorkspaceLabel != null)
					{
                        this._strWorkspaceLabel.Dispose();
					}
					this._strWorkspaceLabel = value;
					this.DidChangeValue("workspacelabel");
				}
			}
		}
		#endregion

		#region QuickIgnore
		[Export("quickignore")]
		public NSString QuickIgnore
		{
			get
			{
				return this._strQuickIgnore;
			}
			[Export("setQuickignore:")]
			set
			{
				if (value != this._strQuickIgnore)
				{
					this.WillChangeValue("quickignore");
					if (this._strQuickIgnore != null)
					{
						this._strQuickIgnore.Dispose();
					}
					this._strQuickIgnore = value;
					this.DidChangeValue("quickignore");
				}
                // Runs even when the value did not change, so the flag is always recomputed.
                // Example: rows "*.o" and "bin" with value "bin" stop at index 1 and set the flag
                // true; an empty or null value sets it false.
                if (!string.IsNullOrEmpty(value)) {
                    this.QuickIgnoreInCollection = false;
                    if ((this.QuickIgnores != null) && (this.QuickIgnores.Count > 0)) {
                        for (nuint i = 0; i < this.QuickIgnores.Count; i++) {
                            if (value.Equals (this.QuickIgnores.GetItem<QuickIgnoresViewModel> (i).Pattern)) {
                                this.QuickIgnoreInCollection = true;
                                break;
                            }
                        }
                    }
                } else {
                    this.QuickIgnoreInCollection = false;
                }
			}
		}
        #endregion

        #region QuickIgnores
		[Export("quickignores")]
		public NSMutableArray QuickIgnores
		{
			get
			{
				return this._arrQuickIgnores;
			}
			[Export("setQuickignores:")]
			set
			{
				if (value != this._arrQuickIgnores)
				{
					this.WillChangeValue("quickignores");
					if (this._arrQuickIgnores != null)
					{
                        this._arrQuickIgnores.Dispose();
					}
					this._arrQuickIgnores = value;
					this.DidChangeValue("quickignores");
				}
                // Sets the flag from the row count only, so a non-empty list marks the flag true
                // even when the edited pattern matches no row.
                if (this._arrQuickIgnores.Count > 0) {
                    this.QuickIgnoreInCollection = true;
                } else {
                    this.QuickIgnoreInCollection = false;
                }
			}
		}

		#region SelectedQuickIgnore
		[Export("selectedquickignore")]
		public NSIndexSet SelectedQuickIgnore
		{
			get
			{
				return this._idxSelectedQuickIgnore;
			}
			[Export("setSelectedquickignore:")]
			set
			{
				if (value != this._idxSelectedQuickIgnore)
				{
					this.WillChangeValue("selectedquickignore");
					if (this._idxSelectedQuickIgnore != null)
					{
						this._idxSelectedQuickIgnore.Dispose();
					}
                    if (value != null) {
                        this._idxSelectedQuickIgnore = value;
                        // Only a single selection copies the row's pattern into the edit field; an
                        // empty or multiple selection leaves QuickIgnore as it was.
                        if (this._idxSelectedQuickIgnore.Count == 1) {
                            this.QuickIgnore = new NSString (this.QuickIgnores.GetItem<QuickIgnoresViewModel> (value.FirstIndex).Pattern);
                            this.QuickIgnoreInCollection = true;
                        }
                    } else {
                        this._idxSelectedQuickIgnore = null;
                    }
					this.DidChangeValue("selectedquickignore");
				}
			}
        }
        #endregion

        #region QuickIgnoreInCollection
		[Export("quickignoreincollection")]
		public bool QuickIgnoreInCollection
		{
			get
			{
				return this._blnQuickIgnoreInCollection;
			}
			[Export("setQuickignoreincollection:")]
			set
			{
				if (value != this._blnQuickIgnoreInCollection)
				{
					this.WillChangeValue("quickignoreincollection");
					this._blnQuickIgnoreInCollection = value;
					this.DidChangeValue("quickignoreincollection");
				}
			}
		}
		#endregion
        #endregion
        #endregion
        #region Dispose
        protected override void Dispose (bool disposing) {
            if (disposing)
            {
			// On an explicit dispose this releases the backing objects, the array-controller
			// outlet, the last view model and the separately held array before the base class
			// tears down.
			this.SafeDispose(this._arrQuickIgnores, this._idxSelectedQuickIgnore, this._strWorkspaceLabel, this._strQuickIgnore, this._strPath);
				this.ReleaseDesignerOutlets ();
                if (this.vwmQuickIgnore != null) {
                    this.vwmQuickIgnore.Dispose ();
                    this.vwmQuickIgnore = null;
                }
                if (this.strKey != null) {
                    this.strKey.Dispose ();
                    this.strKey = null;
                }
                if (this.arrQuickIgnores != null) {
                    this.arrQuickIgnores.Dispose ();
                    this.arrQuickIgnores = null;
                }
            }
            base.Dispose (disposing);
        }
        private void ReleaseDesignerOutlets () {
            // Disposes the array-controller outlet and nulls it so a repeated call does not
            // dispose it again.
            if (this.QuickIgnoresArrayController != null) {
                this.QuickIgnoresArrayController.Dispose ();
                this.QuickIgnoresArrayController = null;
            }
        }
        #endregion
    }
}
