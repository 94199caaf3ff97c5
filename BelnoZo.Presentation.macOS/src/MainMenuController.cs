/*
 * Backs the status menu nib as an NSViewController and implements IMainMenu for the presentation
 * layer. Every constructor path runs Initialize, which builds an invoker and a controller around
 * this object. The controller's Set calls write KVO-compliant properties that are exported under
 * lowercase keys for nib bindings to observe, and each property signals only on a real change. Nib
 * actions become click events, and SetLoggedOnAccounts keeps the remove-account submenu in step
 * with the signed-in accounts. The IForm message and show members have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using ErrorHandling;
using ErrorHandling.CommonExceptions;

using Logging;

using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS {
	[Register ("MainMenuController")]
	public class MainMenuController : NSViewController, IMainMenu, IForm {

		#region Fields
		/// <summary>
		/// Holds the controller created in Initialize, which keeps it referenced for the lifetime
		/// of this view controller.
		/// </summary>
		private object _objController;
		
		bool _blnWorkspacesActivationEnabled;
        bool _blnLogonLogOffAccountVisible;
        bool _blnHasDisconnectedWorkspaces;
        bool _blnWorkspaceCreationEnabled;
        bool _blnHasInitializedWorkspaces;
        bool _blnHasConnectedWorkspaces;
		bool _blnHasSyncableWorkspaces;
		/// <summary>
		/// Written by the HasLoggedOnAccounts setter, but the getter reads _lstLoggedOnAccounts
		/// instead of this field.
		/// </summary>
		bool _blnHasLoggedOnAccounts;
		bool _blnAddAccountVisible;
		bool _blnHasAccounts;
        bool _blnExitOnly;

        /// <summary>
        /// Account names currently listed in the remove-account submenu; SetLoggedOnAccounts edits
        /// this list in place.
        /// </summary>
        private List<string> _lstLoggedOnAccounts = new List<string>();
		#endregion

		#region constructors
		// Called when created from unmanaged code
		public MainMenuController (IntPtr handle) : base (handle){
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MainMenuController(NSCoder coder) : base (coder){
			Initialize ();
		}

		/// <summary>
		/// Loads the "MainMenu" nib from the main bundle.
		/// </summary>
		public MainMenuController () : base ("MainMenu", NSBundle.MainBundle){
			Initialize();
		}
		#endregion

		#region AwakeFromNib
		/// <summary>
		/// On Awake from Xib.
		/// </summary>
		public override void AwakeFromNib () {

			// The base call comes first, so outlets such as mnuRemoveAccount are connected by the
			// time load handlers run.
			base.AwakeFromNib ();

			if (load != null) {
				load ();
			}
		}
        #endregion

        #region Dispose
		protected override void Dispose (bool disposing) {
			base.Dispose (disposing);

			// closed is raised only on an explicit Dispose, not from finalization, and only after
			// the base class has released the native object.
			if (disposing) {
				if (closed != null) {
					closed (this);
				}
			}
		}
		#endregion


		#region Initialize
		//shared initialization code
		private void Initialize () {
            IMainMenu objInvoker = BelnoZo.Presentation.GUIManager.createInvoker<IMainMenu>(this);
			_objController = BelnoZo.Presentation.GUIManager.createController (objInvoker);
		}
		#endregion

		#region interface functions
		
		public void SetHideAccountsInMenu(bool pValue) {
		}

        public void SetHideAddAccount(bool pValue) {
            // The interface speaks in terms of hiding, while the binding speaks in terms of
            // visibility, hence the inversion: true hides the item by setting AddAccountVisible to
            // false.
            AddAccountVisible = !pValue;
		}
        public void SetHideLogonLogOffAccount(bool pValue) {
            LogonLogOffAccountVisible = !pValue;
        }
        public void SetExitOnly(bool pValue) {
            ExitOnly = pValue;
        }

        public void SetWorkspacesInitialized(bool pInitialized){
            HasInitializedWorkspaces = pInitialized;
		}
		public void SetWorkspaceActivationEnabled(bool pEnabled){
            WorkspaceActivationEnabled = pEnabled;
		}
		public void SetWorkspaceCreationEnabled(bool pEnabled){
            WorkspaceCreationEnabled = pEnabled;
		}
		public void SetWorkspacesDisconnected(bool pDisconnected){
            HasDisconnectedWorkspaces = pDisconnected;
		}
		public void SetWorkspacesConnected(bool pConnected){
            HasConnectedWorkspaces = pConnected;
		}
		public void SetWorkspacesSyncable(bool pSyncable){
            HasSyncableWorkspaces = pSyncable;
		}
		/// <summary>
		/// Sets the logged on accounts.
		/// This function also updates the submenu for each logged on account,
		/// and if a new account is added or an existing account is removed
		/// </summary>
		/// <param name="pAccounts">P accounts.</param>
		public void SetLoggedOnAccounts(List<String> pAccounts){
			// This is the same List instance as _lstLoggedOnAccounts, not a copy, so both loops
			// below edit the stored list directly.
			List<string> objRemoveList = _lstLoggedOnAccounts;
			bool blnUpdateMenu = false;
			// Iterates backwards so that removing an entry does not shift the indices still to be
			// visited. Example: with stored [a, b] and pAccounts [b, c], a is removed here and c
			// is appended below, giving [b, c] and a rebuild.
			for (int i = _lstLoggedOnAccounts.Count - 1; i >= 0; i--) {
				if (!pAccounts.Contains (_lstLoggedOnAccounts [i])) {
					objRemoveList.Remove (_lstLoggedOnAccounts [i]);
					blnUpdateMenu = true;
				}
			}

			for (int i = 0; i < pAccounts.Count; i++) {
				// The Contains check adds each new name once, even if pAccounts repeats it; names
				// already present keep their earlier position, and new ones go to the end.
				if (!objRemoveList.Contains (pAccounts [i])) {
					objRemoveList.Add (pAccounts[i]);
					blnUpdateMenu = true;
				}
			}

			// When the set of names is unchanged, the submenu is left as it is and no menu items
			// are created.
			if (blnUpdateMenu) {
				// A fresh NSMenu replaces the old submenu wholesale. The outlet must already be
				// connected from the nib, or this line throws.
				this.mnuRemoveAccount.Submenu = new NSMenu ();
				foreach (string strAccount in objRemoveList) {
					// Empty names stay in the stored list but get no menu item.
					if (!string.IsNullOrEmpty (strAccount)) {
						NSMenuItem objMenuItem = new NSMenuItem (strAccount, objRemoveAccount_ActionEvent);
						this.mnuRemoveAccount.Submenu.AddItem (objMenuItem);
					}
				}
			}

			// Based on pAccounts, so a list that holds only empty names still counts as having
			// accounts.
			HasLoggedOnAccounts = pAccounts.Any ();
		}

        public void SetHasAccounts(bool pHasAccounts) {
            HasAccounts = pHasAccounts;
        }

        

        private void objRemoveAccount_ActionEvent (object sender, EventArgs e) {
			if (removeAccountClicked != null) {
				// The cast assumes the sender is one of the NSMenuItem objects built in
				// SetLoggedOnAccounts; its title is the account name that was passed in.
				NSMenuItem objSender = (NSMenuItem)sender;
				removeAccountClicked (objSender.Title);
			}
		}
		#endregion

		#region messageFunctions
		public void SetMessage (LogCode pCode, GUIKnightRiderType pType) { }
		public void SetMessage (GUIMessageCode pCode, GUIKnightRiderType pType) { }
		public void SetMessage (int pCode, GUIKnightRiderType pType, string pMessage) { }
		public void SetMessage (GUIMessageCode pCode) { }
		public void SetMessage (GUIMessageCode pCode, GUIKnightRiderType pType, string pMessage) { }
		public void ClearMessage () { }
		public void Close () { }
		public void Show () { }
		public void activate (){ }
		public void showDialog () { }
		public void setRighToLeft (bool RightToLeft) { }
		/// <summary>
		/// Returns false, so the menu is not reported as closed.
		/// </summary>
		public bool getClosed () {
			return false;
		}
		#endregion


		// strongly typed view accessor
		public new MainMenu View {
			get {
				// Throws InvalidCastException if the nib's view is not a MainMenu.
				return (MainMenu)base.View;
			}
		}

        #region bindings
		/// <summary>
		/// Binding pattern shared by the properties below: the Export names are the KVO keys that
		/// the nib binds to, and the string passed to WillChangeValue and DidChangeValue must match
		/// the getter's key. Bracketing the write lets observers see the change, and equal values
		/// are skipped so no redundant notifications go out.
		/// </summary>
		public bool HasSyncableWorkspaces {
			[Export("hassyncableworkspaces")]
			get {
				return _blnHasSyncableWorkspaces;
			}
			[Export("setHassyncableworkspaces:")]
			set {
				if (_blnHasSyncableWorkspaces != value){
					this.WillChangeValue ("hassyncableworkspaces");
					_blnHasSyncableWorkspaces = value;
					this.DidChangeValue ("hassyncableworkspaces");
				}
			}
		}

        public bool AddAccountVisible {
            [Export("addaccountvisible")]
            get {
                return _blnAddAccountVisible;
            }
            [Export("setAddaccountvisible:")]
            set {
                if (_blnAddAccountVisible != value){
                    this.WillChangeValue("addaccountvisible");
                    _blnAddAccountVisible = value;
                    this.DidChangeValue("addaccountvisible");
                }
            }
        }

        public bool LogonLogOffAccountVisible
        {
            [Export("logonlogoffaccountvisible")]
            get {
                return _blnLogonLogOffAccountVisible;
            }
            [Export("setLogonlogoffaccountvisible:")]
            set {
                if (_blnLogonLogOffAccountVisible != value)
                {
                    this.WillChangeValue("logonlogoffaccountvisible");
                    _blnLogonLogOffAccountVisible = value;
                    this.DidChangeValue("logonlogoffaccountvisible");
                }
            }
        }

        public bool ExitOnly {
            [Export("exitonly")]
            get {
                return _blnExitOnly;
            }
            [Export("setExitonly:")]
            set {
                if (_blnExitOnly != value){
                    this.WillChangeValue("exitonly");
                    _blnExitOnly = value;
                    this.DidChangeValue("exitonly");
                }
            }
        }

		public bool HasInitializedWorkspaces {
			[Export("hasinitializedworkspaces")]
			get {
				return _blnHasInitializedWorkspaces;
			}
			[Export("setAllowresend:")]
			set {
				if (_blnHasInitializedWorkspaces != value) {
					this.WillChangeValue("hasinitializedworkspaces");
					_blnHasInitializedWorkspaces = value;
					this.DidChangeValue("hasinitializedworkspaces");
				}
			}
		}

		public bool WorkspaceActivationEnabled {
			[Export("workspaceactivationenabled")]
			get {
				return _blnWorkspacesActivationEnabled;
			}
			[Export("setWorkspaceactivationenabled:")]
			set {
				if (_blnWorkspacesActivationEnabled != value){
					this.WillChangeValue("workspaceactivationenabled");
					_blnWorkspacesActivationEnabled = value;
					this.DidChangeValue("workspaceactivationenabled");
				}
			}
		}

		public bool WorkspaceCreationEnabled {
			[Export("workspacecreationenabled")]
			get {
				return _blnWorkspaceCreationEnabled;
			}
			[Export("setWorkspacecreationenabled:")]
			set {
				if (_blnWorkspaceCreationEnabled != value) {
					this.WillChangeValue("workspacecreationenabled");
					_blnWorkspaceCreationEnabled = value;
					this.DidChangeValue("workspacecreationenabled");
				}
			}
		}

		public bool HasDisconnectedWorkspaces {
			[Export("hasdisconnectedworkspaces")]
			get {
				return _blnHasDisconnectedWorkspaces;
			}
			[Export("setHasdisconnectedworkspaces:")]
			set {
				if (_blnHasDisconnectedWorkspaces != value) {
					this.WillChangeValue ("hasdisconnectedworkspaces");
					_blnHasDisconnectedWorkspaces = value;
					this.DidChangeValue ("hasdisconnectedworkspaces");
				}
			}
		}

		public bool HasConnectedWorkspaces {
			[Export("hasconnectedworkspaces")]
			get {
				return _blnHasConnectedWorkspaces;
			}
			[Export("setHasconnectedworkspaces:")]
			set {
				if (_blnHasConnectedWorkspaces != value) {
					this.WillChangeValue ("hasconnectedworkspaces");
					_blnHasConnectedWorkspaces = value;
					this.DidChangeValue ("hasconnectedworkspaces");
				}
			}
		}

		public bool HasLoggedOnAccounts {
			[Export("hasloggedonaccounts")]
			get {
				// The getter is derived from the stored account list, while the setter stores the
				// flag and raises the change notification that bound views react to.
				if (_lstLoggedOnAccounts.Count > 0) {
					return true;
				} else {
					return false;
				}
			}
			[Export("setHasloggedonaccounts:")]
			set {
				if (_blnHasLoggedOnAccounts != value) {
					this.WillChangeValue ("hasloggedonaccounts");
					_blnHasLoggedOnAccounts = value;
					this.DidChangeValue ("hasloggedonaccounts");
				}
			}
		}

        public bool HasAccounts {
			[Export ("hasaccounts")]
			get {
				return _blnHasAccounts;
			}
			[Export ("setHasaccounts:")]
			set {
				if (_blnHasAccounts!=value) {
					this.WillChangeValue ("hasaccounts");
					_blnHasAccounts = value;
					this.DidChangeValue ("hasaccounts");
				}
			}
		}

		public Foundation.NSString VisitWebApp {
			[Export("visitwebapp")]
			get {
				// Computed on every read from a localized format string filled in with the web app
				// name. It has no setter, so no change notification is raised for it.
				return new NSString (string.Format(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.Dashboard_mniMyDorneVio, BelnoZo.Branding.BrandSettings.WebAppName));
			}
		}

		/// <summary>
		/// Connected from the nib; SetLoggedOnAccounts replaces its Submenu whenever the account
		/// set changes.
		/// </summary>
		[Outlet]
		public NSMenuItem mnuRemoveAccount { get; private set; }
		#endregion
		
		#region actions
		
		[Action("aboutClicked:")]
		void AboutClicked(NSObject sender){
			if (aboutDorneVioClicked != null) {
				aboutDorneVioClicked ();
			}
		}

		/// <summary>
		/// Each Action selector must match the action name wired in the nib, or the menu item will
		/// not reach its handler.
		/// </summary>
		[Action("addAccount:")]
		void addAccount(NSObject sender){
			if (addAccountClicked != null) {
				addAccountClicked ();
			}
		}

		[Action("closeClicked:")]
		void CloseClicked(NSObject sender){
			if (closeClicked != null) {
				closeClicked ();
			}
		}

		[Action("disconnectAllFileserversClicked:")]
		void DisconnectAllFileserversClicked(NSObject sender){
			if (disconnectAllFileserversClicked != null) {
				disconnectAllFileserversClicked ();
			}
		}

		[Action("exitClicked:")]
		void ExitClicked(NSObject sender){
			if (exitClicked != null) {
				exitClicked ();
			}
		}

		[Action("logonLogoffClicked:")]
		void LogonLogoffClicked(NSObject sender){
			if (logonLogoffClicked != null) {
				logonLogoffClicked ();
			}
		}

		[Action("myDornevioClicked:")]
		void MyDornevioClicked(NSObject sender){
			if (myDorneVioClicked != null) {
				myDorneVioClicked ();
			}
		}

		[Action("newAccountClicked:")]
		void NewAccountClicked(NSObject sender){
			if (newAccountClicked != null) {
				newAccountClicked ();
			}
		}

		[Action("newFileserverClicked:")]
		void NewFileserverClicked(NSObject sender){
			if (newFileserverClicked != null) {
				newFileserverClicked ();
			}
		}

		[Action("dorneVioHomePageClicked:")]
		void DorneVioHomePageClicked(NSObject sender){
			if (dorneVioHomePageClicked != null) {
				dorneVioHomePageClicked ();
			}
		}

		[Action("dorneVioSupportClicked:")]
		void DorneVioSupportClicked(NSObject sender){
			if (dorneVioSupportClicked != null) {
				dorneVioSupportClicked ();
			}
		}

		[Action("optionsClicked:")]
		void OptionsClicked(NSObject sender){
			if (optionsClicked != null) {
				optionsClicked ();
			}
		}


		[Action("syncAllVaultsClicked:")]
		void SyncAllVaultsClicked(NSObject sender){
			// A single menu action raises two events in order: connect, then sync. Each is raised
			// only if it has subscribers, so either one can run without the other.
			if(connectAllFileserversClicked != null) {
				connectAllFileserversClicked ();
			}
			if(syncAllFileserversClicked != null){
				syncAllFileserversClicked ();
			}
		}

		[Action("theftGuardClicked:")]
		void TheftGuardClicked(NSObject sender){
			if (theftGuardClicked != null) {
				theftGuardClicked ();
			}
		}

        #endregion

        #region Events

        public event ClickEventHandler addAccountClicked;
		public event ClickEventHandler newAccountClicked;
        public event ClickEventHandler closeClicked;
        public event ClickEventHandler exitClicked;
        public event ClickEventHandler newFileserverClicked;
        public event ClickEventHandler syncAllFileserversClicked;
        public event ClickEventHandler connectAllFileserversClicked;
        public event ClickEventHandler disconnectAllFileserversClicked;
        public event ClickEventHandler dorneVioSupportClicked;
        public event ClickEventHandler dorneVioHomePageClicked;
        public event ClickEventHandler aboutDorneVioClicked;
        public event ClickEventHandler optionsClicked;
        public event ClickEventHandler myDorneVioClicked;
        public event ClickEventHandler theftGuardClicked;
        public event ClickEventHandler logonLogoffClicked;
		public event genericEventHandler<String> removeAccountClicked;
		public event LoadEventHandler load;
        public event ClosedEventHandler closed;
        public event ClosingEventHandler closing;
        public event genericEventHandler escapePressed;
        public event genericEventHandler<String> purchaseClicked; 
        public event ClickEventHandler serviceSetupClicked;
		public event genericEventHandler<CloseReason> closedWithReason;
        
		#endregion

		/// <summary>
		/// Disposes the outlet's native wrapper and clears the property, so later reads see null.
		/// </summary>
		private void ReleaseDesignerOutlets () {
			if (mnuRemoveAccount != null) {
				mnuRemoveAccount.Dispose ();
				mnuRemoveAccount = null;
			}
		}

	}
}
