/*
 * Defines the Cocoa-registered window classes and window controllers for the dashboard settings,
 * proxy settings, theft guard, account confirmation and account expired dialogs, plus a view that
 * turns AppKit mouse and key callbacks into C# events. Each controller exposes its state as
 * properties exported to Objective-C under key names, wrapping every change in
 * WillChangeValue/DidChangeValue so key-value observers such as window bindings see it. The
 * interface methods take plain strings, ints and enums, convert them, and assign through those
 * same properties so notifications always fire. Button actions arrive through exported selectors
 * and are re-raised as C# events for whoever subscribes. Controllers holding NSString fields
 * dispose a replaced value inside the setter and dispose the rest in Dispose(true).
 */
using System;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using DorneVioEasySoftware.Mac.UIAdditions;
using DorneVioEasySoftware.Mac;
using Logging;
using BelnoZo.Presentation.macOS.UIAdditions;

namespace BelnoZo.Presentation.macOS
{
	#region BRABERIAView

	/// <summary>
	/// Registered under this Objective-C name so the runtime can create it by name; it re-raises
	/// AppKit callbacks as C# events when a handler is attached, and after mouse and key events
	/// hands first-responder status to its next responder.
	/// </summary>
	[Register ("BRABERIAView")]
	public class BRABERIAView : NSView
	{
		private static readonly ILog log = LogManager.GetClassLogger (typeof(BRABERIAView));
        private static readonly ObjCRuntime.Class BRABERIAViewClass = new ObjCRuntime.Class ("BRABERIAView");

        /// <summary>
        /// All events start out null; each override checks for subscribers before raising, so a
        /// view with no handlers only does the responder hand-off.
        /// </summary>
        public event genericEventHandler viewDidMoveToWindow = null;
        public event genericEventHandler<NSWindow> viewWillMoveToWindow = null;
        public event genericEventHandler mouseEntered = null;
        public event genericEventHandler mouseExited = null;
        public event genericEventHandler mouseUp = null;
        public event genericEventHandler<ushort> keyDown = null;
        public event genericEventHandler<ushort> keyUp = null;

        public BRABERIAView () : base()
        {
        }

        /// <summary>
        /// Used by the runtime to wrap an already existing native view instance.
        /// </summary>
        public BRABERIAView(IntPtr nativePointer) : base (nativePointer)
        {
        }

        [Export("viewDidMoveToWindow")]
        public override void ViewDidMoveToWindow()
        {
            if (viewDidMoveToWindow != null) {
                viewDidMoveToWindow ();
            }
        }

        /// <summary>
        /// AppKit passes the window the view is about to join, or null when it is being removed
        /// from its window, so handlers must accept null.
        /// </summary>
        [Export("viewWillMoveToWindow:")]
        public override void ViewWillMoveToWindow(NSWindow pWindow)
        {
            if (viewWillMoveToWindow != null) {
                viewWillMoveToWindow (pWindow);
            }
        }

        /// <summary>
        /// AppKit sends mouse entered and exited only for tracking areas set up on the view. The
        /// base implementation is not called, so the event is not passed up the responder chain by
        /// AppKit.
        /// </summary>
        [Export ("mouseEntered:")]
        public override void MouseEntered(NSEvent theEvent)
        {
            if (mouseEntered != null) {
                mouseEntered ();
            }

            // Relies on the view being in a window. Focus is moved to the next responder right
            // after the handler runs, so this view does not stay first responder after a mouse
            // event.
            this.Window.MakeFirstResponder (this.NextResponder);
        }

        [Export ("mouseExited:")]
        public override void MouseExited(NSEvent theEvent)
        {
            if (mouseExited != null) {
                mouseExited ();
            }

            this.Window.MakeFirstResponder (this.NextResponder);
        }

        [Export ("mouseUp:")]
        public override void MouseUp(NSEvent theEvent)
        {
            if (mouseUp != null) {
                mouseUp ();
            }

            this.Window.MakeFirstResponder (this.NextResponder);
        }

        /// <summary>
        /// Returning true lets the view become first responder, which it needs in order to receive
        /// keyDown and keyUp at all.
        /// </summary>
        [Export ("acceptsFirstResponder")]
        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        /// <summary>
        /// Handlers get the hardware key code, not the typed character. After this the next
        /// responder becomes first responder, so later key events in the window go there until this
        /// view is made first responder again.
        /// </summary>
        [Export ("keyDown:")]
        public override void KeyDown(NSEvent pEvent)
        {
            if (keyDown != null) {
                keyDown (pEvent.KeyCode);
            }
            this.Window.MakeFirstResponder (this.NextResponder);
        }

        [Export("keyUp:")]
        public override void KeyUp(NSEvent pEvent)
        {
            if (keyUp != null) {
                keyUp (pEvent.KeyCode);
            }
            this.Window.MakeFirstResponder (this.NextResponder);
        }
    }

	#endregion

	#region Dashboard Settings
	/// <summary>
	/// Window subclass registered so the window in the dashboard settings nib can be created as
	/// this type; it adds no behaviour of its own.
	/// </summary>
	[Register ("DashboardSettings")]
	public class DashboardSettings : NSWindow
	{
		public DashboardSettings (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DashboardSettings (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	/// <summary>
	/// Backs the dashboard settings window: boolean options and bandwidth limits are bindable
	/// properties, the window height follows the bandwidth-control switch, and the proxy, check-now
	/// and close buttons are re-raised as C# events.
	/// </summary>
	[Register ("DashboardSettingsController")]
	public class DashboardSettingsController : BaseWindowController, IDashboardSettings
	{
		/// <summary>
		/// Only stored and returned through GetLanguage/SetLanguage; nothing else here reads it.
		/// </summary>
		private GUILanguage _lang;
        /// <summary>
        /// Full window size captured on the first UpdateSize call and reused as the baseline
        /// afterwards.
        /// </summary>
        private CoreGraphics.CGSize? _windowSize;
        private nfloat? wHeight;

        // Fields
        private nfloat _formHeight;
		private bool _autoSolveConflict;
		private bool _allowImportAsWebDrive;
		private bool _allowFolderSync;
		private bool _mountForAllUsers;
		private bool _EnableBandwidthControl;
		private bool _EnableBandwidthUpload;
		private bool _EnableBandwidthDownload;
		/// <summary>
		/// Limits are kept in bytes per second as 64-bit values.
		/// </summary>
		private Int64 _BandwidthUploadSpeedInBytesPerSecond;
		private Int64 _BandwidthDownloadSpeedInBytesPerSecond;

		public DashboardSettingsController (IntPtr handle) : base (handle)
		{
        }

		[Export ("initWithCoder:")]
		public DashboardSettingsController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Passes the window name up to BaseWindowController.
		/// </summary>
		public DashboardSettingsController () : base ("DashboardSettings")
		{
        }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
            // Sizes the window once it is loaded, so its first height already matches the current
            // bandwidth-control state.
            UpdateSize();
		}

        /// <summary>
        /// Shrinks the content height to hide or show the bandwidth section. Example: with a cached
        /// frame height of 500, disabled gives content height 257 (500 - 243) and enabled gives 490
        /// (500 - 10).
        /// </summary>
        private void UpdateSize()
        {
            // Caching the first frame size means every call subtracts from the original height
            // rather than from an already shrunk one, so toggling back and forth always lands on
            // the same two heights.
            if (!_windowSize.HasValue)
                _windowSize = Window.Frame.Size;

            // Only the bandwidth-control switch decides the height; the upload and download
            // switches call this too but cannot change the result.
            if (!_EnableBandwidthControl)
                Window.SetContentSize(new CoreGraphics.CGSize(_windowSize.Value.Width,
                _windowSize.Value.Height - 243));
            else
                Window.SetContentSize(new CoreGraphics.CGSize(_windowSize.Value.Width,
                _windowSize.Value.Height - 10));

        }
        public GUILanguage GetLanguage()
		{
			return _lang;
		}

		public void SetLanguage(GUILanguage pValue)
		{
			_lang = pValue;
		}

        public void SetFixedSettings(DashboardFixedSettings settings)
        {
        }

		/// <summary>
		/// Hides base.Window with a cast to DashboardSettings; the cast throws InvalidCastException
		/// if the loaded window is of another class.
		/// </summary>
		public DashboardSettings Window { get { return (DashboardSettings)base.Window; } }

		/// <summary>
		/// Like the other properties here, the setter notifies observers only when the value really
		/// changes, and the key strings must match the exported names for bindings to update.
		/// </summary>
		[Export ("autoSolveConflict")]
		public bool AutoSolveConflict { 
			get { return _autoSolveConflict; } 
			[Export ("setAutoSolveConflict:")] 
			set {
				if (_autoSolveConflict != value) {
					this.WillChangeValue ("autoSolveConflict");
					_autoSolveConflict = value; 
					this.DidChangeValue ("autoSolveConflict");
				}
			} 
		}

		[Export ("formHeight")]
		public nfloat FormHeight {
			get { return _formHeight; }
			[Export ("setFormHeight:")] 
			set {
				if (_formHeight != value) {
					this.WillChangeValue ("formHeight");
					_formHeight = value; 
					this.DidChangeValue ("formHeight");
				}
			}
		}

		[Export ("allowImportAsWebDrive")]
		public bool AllowImportAsWebDrive { 
			get { return _allowImportAsWebDrive; } 
			[Export ("setAllowImportAsWebDrive:")] 
			set {
				if (_allowImportAsWebDrive != value) {
					this.WillChangeValue ("allowImportAsWebDrive");
					_allowImportAsWebDrive = value; 
					this.DidChangeValue ("allowImportAsWebDrive");
				}
			}
		}

		[Export ("allowFolderSync")]
		public bool AllowFolderSync { 
			get { return _allowFolderSync; } 
			[Export ("setAllowFolderSync:")]
			set {
				if (_allowFolderSync != value) {
					this.WillChangeValue ("allowFolderSync");
					_allowFolderSync = value;
					this.DidChangeValue ("allowFolderSync");
				}
			}
		}


		[Export ("mountForAllUsers")]
		public bool MountForAllUsers {
			get { return _mountForAllUsers; }
			[Export ("setMountForAllUsers:")]
			set {
				if (_mountForAllUsers != value) {
					this.WillChangeValue ("mountForAllUsers");
					_mountForAllUsers = value;
					this.DidChangeValue ("mountForAllUsers");
				}
			}
		}

        /// <summary>
        /// The setter calls UpdateSize even when the value is unchanged, so assigning the current
        /// value re-applies the height.
        /// </summary>
        [Export("enableBandwidthControl")]
        public bool EnableBandwidthControl
        {
            get { return _EnableBandwidthControl; }
            [Export("setEnableBandwidthControl:")]
            set
            {
                if (_EnableBandwidthControl != value)
                {
                    this.WillChangeValue("enableBandwidthControl");
                    _EnableBandwidthControl = value;
                    this.DidChangeValue("enableBandwidthControl");
                }
                UpdateSize();
            }
        }

        /// <summary>
        /// Calls UpdateSize on every assignment, although the height depends only on
        /// EnableBandwidthControl.
        /// </summary>
        [Export("enableBandwidthUpload")]
        public bool EnableBandwidthUpload
        {
            get { return _EnableBandwidthUpload; }
            [Export("setEnableBandwidthUpload:")]
            set
            {
                if (_EnableBandwidthUpload != value)
                {
                    this.WillChangeValue("enableBandwidthUpload");
                    _EnableBandwidthUpload = value;
                    this.DidChangeValue("enableBandwidthUpload");
                }
                UpdateSize();
            }
        }

        [Export("enableBandwidthDownload")]
        public bool EnableBandwidthDownload
        {
            get { return _EnableBandwidthDownload; }
            [Export("setEnableBandwidthDownload:")]
            set
            {
                if (_EnableBandwidthDownload != value)
                {
                    this.WillChangeValue("enableBandwidthDownload");
                    _EnableBandwidthDownload = value;
                    this.DidChangeValue("enableBandwidthDownload");
                }
                UpdateSize();
            }
        }

        /// <summary>
        /// Plain notifying property; unlike the switches it does not resize the window.
        /// </summary>
        [Export("bandwidthUploadSpeedInBytesPerSecond")]
        public Int64 BandwidthUploadSpeedInBytesPerSecond
        {
            get { return _BandwidthUploadSpeedInBytesPerSecond; }
            [Export("setBandwidthUploadSpeedInBytesPerSecond:")]
            set
            {
                if (_BandwidthUploadSpeedInBytesPerSecond != value)
                {
                    this.WillChangeValue("bandwidthUploadSpeedInBytesPerSecond");
                    _BandwidthUploadSpeedInBytesPerSecond = value;
                    this.DidChangeValue("bandwidthUploadSpeedInBytesPerSecond");
                }
            }
        }

        [Export("bandwidthDownloadSpeedInBytesPerSecond")]
        public Int64 BandwidthDownloadSpeedInBytesPerSecond
        {
            get { return _BandwidthDownloadSpeedInBytesPerSecond; }
            [Export("setBandwidthDownloadSpeedInBytesPerSecond:")]
            set
            {
                if (_BandwidthDownloadSpeedInBytesPerSecond != value)
                {
                    this.WillChangeValue("bandwidthDownloadSpeedInBytesPerSecond");
                    _BandwidthDownloadSpeedInBytesPerSecond = value;
                    this.DidChangeValue("bandwidthDownloadSpeedInBytesPerSecond");
                }
            }
        }

        /// <summary>
        /// Selector name connected from the window's button; the click is forwarded only if a
        /// handler is attached, and the sender is ignored.
        /// </summary>
        [Export ("btnProxySettingsClicked:")]
        private void ProxySettingsClicked (NSObject sender)
        {
            if (proxySettingsClicked != null)
                proxySettingsClicked ();
        }

        [Export ("btnCheckNowClicked:")]
        private void CheckNowClicked (NSObject sender)
        {
            if (checkPollMessagesNowClicked != null)
                checkPollMessagesNowClicked ();
        }

        [Export ("btnCloseClicked:")]
        private void CloseClicked (NSObject sender)
        {
            if (closeClicked != null)
                closeClicked ();
        }

        /// <summary>
        /// Adds nothing to the base disposal; this controller owns no NSString fields.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose (disposing);
        }

        private void ReleaseDesignerOutlets()
		{
		}

        /// <summary>
        /// Raised by CloseClicked; the controller itself does not close the window.
        /// </summary>
        public event ClickEventHandler closeClicked;

        public event ClickEventHandler proxySettingsClicked;

        public event ClickEventHandler checkPollMessagesNowClicked;
    }

	#endregion

	#region Proxy Settings

	/// <summary>
	/// Window subclass registered for the proxy settings nib; no behaviour of its own.
	/// </summary>
	[Register ("ProxySettings")]
	public class ProxySettings : NSWindow
	{
		public ProxySettings (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ProxySettings (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	/// <summary>
	/// Backs the proxy settings window. The string-and-enum interface methods map onto NSString and
	/// int properties that bindings use, and two computed properties derive enable states that are
	/// re-announced whenever their inputs change.
	/// </summary>
	[Register ("ProxySettingsController")]
	public class ProxySettingsController : BaseWindowController, IProxySettings
	{
		// Fields
		private NSString _strUserName;
		/// <summary>
		/// NSString fields are owned by the controller: a replaced value is disposed in its setter,
		/// and whatever is current is disposed in Dispose(true).
		/// </summary>
		private NSString _strPassword;
		private NSString _strProxyServerAddress;
		/// <summary>
		/// Stored as 0/1 so a checkbox can bind to it; only exactly 1 counts as true.
		/// </summary>
		private int _credentialsRequired;
		/// <summary>
		/// Defaults before any setter runs: port 8080 and proxy setting 1.
		/// </summary>
		private int _proxyPort = 8080;
		private int _selectedProxySetting = 1;

		// Constructors

		public ProxySettingsController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ProxySettingsController (NSCoder coder) : base (coder)
		{
		}

		public ProxySettingsController () : base ("ProxySettings")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		// Methods
		public GUIProxySetting getSelectedProxySetting()
		{
			// Casts the stored int straight to the enum without a range check.
			return (GUIProxySetting) this.SelectedProxySetting;
		}

		public void setSelectedProxySetting(GUIProxySetting pSelectedProxySetting)
		{
			// Goes through the property so the dependent enable states are re-announced.
			this.SelectedProxySetting = (int)pSelectedProxySetting;
		}

		public GUIProxyType getSelectedProxyType()
		{
			return GUIProxyType.Socks5; //Unused on mac
		}

		public void setSelectedProxyType(GUIProxyType pSelectedProxyType)
		{
            //Unused on mac
		}

		public string getProxyServerAddress()
		{
			return (string) this.ProxyServerAddress;
		}

		public void setProxyServerAddress(string pProxyServerAddress)
		{
			// A new NSString is made on each call; the property setter disposes the one it
			// replaces.
			this.ProxyServerAddress = new NSString (pProxyServerAddress);
		}

		public int getProxyServerPort()
		{
			return this.ProxyPort;
		}

		public void setProxyServerPort(int pProxyServerPort)
		{
			this.ProxyPort = pProxyServerPort;
		}

		public bool getCredentialsRequired()
		{
			// Any value other than 1, such as 0 or 2, reads as false.
			if (this.CredentialsRequired != 1)
				return false;
			return true;
		}

		public void setCredentialsRequired(bool pCredentialsRequired)
		{
			// Maps back to the 0/1 form the binding uses.
			this.CredentialsRequired = pCredentialsRequired ? 1 : 0;
		}

		public string getProxyUsername()
		{
			return (string) this.UserName;
		}

		public void setProxyUsername(string pProxyUsername)
		{
			this.UserName = new NSString (pProxyUsername);
		}

		public string getProxyPassword()
		{
			return (string) this.Password;
		}

		public void setProxyPassword(string pProxyPassword)
		{
			this.Password = new NSString (pProxyPassword);
		}

		// Properties
		public ProxySettings Window { get { return (ProxySettings)base.Window; } }

		[Export ("username")]
		public NSString UserName {
			get { return _strUserName; }
			[Export ("setUsername:")] 
			set {
				// Compares and replaces the NSString reference; the old object is disposed before
				// the new one is stored.
				if (value != _strUserName) {
					this.WillChangeValue ("username");
					if (_strUserName != null) {
						_strUserName.Dispose ();
					}
					_strUserName = value;
					this.DidChangeValue ("username");
				}
			}
		}

		[Export ("password")]
		public NSString Password {
			get { return _strPassword; }
			[Export ("setPassword:")] 
			set {
				if (value != _strPassword) {
					this.WillChangeValue ("password");
					if (_strPassword != null) {
						_strPassword.Dispose ();
					}
					_strPassword = value;
					this.DidChangeValue ("password");
				}
			}
		}

		[Export ("proxyServerAddress")]
		public NSString ProxyServerAddress {
			get { return _strProxyServerAddress; }
			[Export ("setProxyServerAddress:")]
			set {
				if (value != _strProxyServerAddress) {
					this.WillChangeValue ("proxyServerAddress");
					if (_strProxyServerAddress != null) {
						_strProxyServerAddress.Dispose ();
					}
					_strProxyServerAddress = value;
					this.DidChangeValue ("proxyServerAddress");
				}
			}
		}

		[Export ("proxyPort")]
		public int ProxyPort {
			get { return _proxyPort; }
			[Export ("setProxyPort:")] 
			set {
				if (value != _proxyPort) {
					this.WillChangeValue ("proxyPort");
					_proxyPort = value;
					this.DidChangeValue ("proxyPort");
				}
			}
		}

		/// <summary>
		/// manualSettingsEnabled and credentialSettingsEnabled are computed from this value and
		/// have no setters of their own, so this setter brackets them with change notifications as
		/// well; without that, bound controls would not re-evaluate their enabled state.
		/// </summary>
		[Export ("selectedProxySetting")]
		public int SelectedProxySetting {
			get { return _selectedProxySetting; }
			[Export ("setSelectedProxySetting:")] 
			set {
				if (value != _selectedProxySetting) {
					this.WillChangeValue ("manualSettingsEnabled");
					this.WillChangeValue ("selectedProxySetting");
					this.WillChangeValue ("credentialSettingsEnabled");
					_selectedProxySetting = value;
					this.DidChangeValue ("selectedProxySetting");
					this.DidChangeValue ("manualSettingsEnabled");
					this.DidChangeValue ("credentialSettingsEnabled");
				}
			} 
		}

		/// <summary>
		/// Also re-announces credentialSettingsEnabled, which depends on this value.
		/// </summary>
		[Export ("credentialsRequired")]
		public int CredentialsRequired {
			get { return _credentialsRequired; }
			[Export ("setCredentialsRequired:")]
			set {
				if (_credentialsRequired != value) {
					this.WillChangeValue ("credentialsRequired");
					this.WillChangeValue ("credentialSettingsEnabled");
					_credentialsRequired = value;
					this.DidChangeValue ("credentialsRequired");
					this.DidChangeValue ("credentialSettingsEnabled");
				}
			}
		}

		/// <summary>
		/// Read-only and derived: 1 only when the selected setting is 2. Example: setting 1 gives
		/// 0, setting 2 gives 1.
		/// </summary>
		[Export ("manualSettingsEnabled")]
		public int ManualSettingsEnabled {
			get {
				if (this.SelectedProxySetting != 2)
					return 0;
				return 1;
			}
		}

		/// <summary>
		/// 1 only when manual settings are on and credentials are required. Example: setting 2 with
		/// credentials 1 gives 1; setting 1 with credentials 1 gives 0.
		/// </summary>
		[Export ("credentialSettingsEnabled")]
		public int CredentialSettingsEnabled {
			get {
				if (this.ManualSettingsEnabled != 1 || this.CredentialsRequired != 1)
					return 0;
				return 1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				// Releases the three owned NSStrings before the base class disposes the rest.
				ViewExtensions.SafeDispose (this, new IDisposable[] { _strUserName, _strPassword, _strProxyServerAddress });
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Only raises the event; handlers read the entered values through the getter methods.
		/// </summary>
		[Export ("btnOKClicked:")]
		private void OKClicked (NSObject sender)
		{
			if (this.okClicked != null) {
				this.okClicked ();
			}
		}

		[Export ("btnCancelClicked:")]
		private void CancelClicked (NSObject sender)
		{
			if(this.cancelClicked != null) {
				this.cancelClicked ();
			}
		}

        #region Events

        public event ClickEventHandler okClicked;

        public event ClickEventHandler cancelClicked;

        #endregion
    }

	#endregion

	#region Theft Guard Settings

	/// <summary>
	/// Window subclass registered for the theft guard settings nib; no behaviour of its own.
	/// </summary>
	[Register ("TheftGuardSettings")]
	public class TheftGuardSettings : NSWindow
	{
		public TheftGuardSettings (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TheftGuardSettings (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	/// <summary>
	/// Backs the theft guard settings window: a location ID and an editable name are bindable
	/// NSStrings, and OK hands the current name to subscribers.
	/// </summary>
	[Register ("TheftGuardSettingsController")]
	public class TheftGuardSettingsController : BaseWindowController, ITheftGuardSettings
	{
		// Fields
		private NSString _locationID = new NSString();
		private NSString _dashboardName = new NSString();

		// Constructors

		public TheftGuardSettingsController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TheftGuardSettingsController (NSCoder coder) : base (coder)
		{
		}

		public TheftGuardSettingsController () : base ("TheftGuardSettings")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		// Methods

		public string GetDescription()
		{
			// The description is stored in the dashboardname key.
			return (string) this.DashboardName;
		}

		public void SetDescription(string pValue)
		{
			this.DashboardName = new NSString (pValue);
		}

		public void SetTheftGuardID(string pValue)
		{
			// Only a setter is exposed for the ID; it fills the bound locationid field.
			this.LocationID = new NSString (pValue);
		}

		// Properties
		public TheftGuardSettings Window { get { return (TheftGuardSettings)base.Window; } }

		[Export ("locationid")]
		public NSString LocationID
		{
			get { return _locationID; }
			[Export ("setLocationid:")] 
			set {
				// The setter disposes the previous NSString before storing the new one.
				if (_locationID != value) {
					this.WillChangeValue ("locationid");
					if (_locationID != null) {
						_locationID.Dispose ();
					}
					_locationID = value; 
					this.DidChangeValue ("locationid");
				}
			}
		}
		
		[Export ("dashboardname")]
		public NSString DashboardName
		{
			get { return _dashboardName; }
			[Export ("setDashboardname:")] 
			set {
				if (_dashboardName != value) {
					this.WillChangeValue ("dashboardname");
					if (_dashboardName != null) {
						_dashboardName.Dispose ();
					}
					_dashboardName = value;
					this.DidChangeValue ("dashboardname");
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				ViewExtensions.SafeDispose (this, new IDisposable[] { _locationID, _dashboardName });
			}
			base.Dispose (disposing);
		}

		[Export ("btnCancelClicked:")]
		private void CancelClicked(Foundation.NSObject sender)
		{
			if (this.cancelClicked != null) {
				this.cancelClicked ();
			}
		}

		/// <summary>
		/// Passes the current, possibly edited, name as a string, so the handler receives what the
		/// bound field holds at click time.
		/// </summary>
		[Export ("btnOKClicked:")]
		private void OKClicked(Foundation.NSObject sender)
		{
			if (this.okClicked != null) {
				this.okClicked ((string) this.DashboardName);
			}
		}

		#region Events

		public event genericEventHandler<string> okClicked;

		public event ClickEventHandler cancelClicked;

		#endregion
	}

	#endregion

	#region Account Confirmation

	/// <summary>
	/// Window subclass registered for the account confirmation nib; no behaviour of its own.
	/// </summary>
	[Register ("AccountConfirmation")]
	public class AccountConfirmation : NSWindow
	{
		public AccountConfirmation (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AccountConfirmation (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	/// <summary>
	/// Backs the account confirmation window: shows a formatted days-left message and a resend
	/// flag, and re-raises continue, resend and help link clicks.
	/// </summary>
	[Register ("AccountConfirmationController")]
	public class AccountConfirmationController : BaseWindowController, IAccountConfirmation
	{
		// Fields
		private NSString _strDaysLeft = new NSString ();
		/// <summary>
		/// Resend is allowed by default until SetAllowResendConfirmation changes it.
		/// </summary>
		private bool _blnAllowResend = true;

		// Constructors

		public AccountConfirmationController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AccountConfirmationController (NSCoder coder) : base (coder)
		{
		}

		public AccountConfirmationController () : base ("AccountConfirmation")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
        }

		public event ClickEventHandler resendConfirmationClicked;

		public event ClickEventHandler continueClicked;

		public event ClickEventHandler helpLinkClicked;

		// Methods
		public void SetDaysLeft(int pValue)
		{
			// Fills the localized format with the day count as the first argument and the app
			// display name as the second, then wraps the result in a new NSString.
			DaysLeft = new NSString(string.Format(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.AccountConfirmation_DaysLeft, pValue, BelnoZo.Branding.BrandSettings.AppDisplayName));
        }

		public void SetAllowResendConfirmation(bool pValue)
		{
			AllowResend = pValue;
		}

		// Properties
		[Export ("daysleft")]
		public NSString DaysLeft {
			get { return _strDaysLeft; }
			[Export ("setDaysleft:")] 
			set {
				// Unlike the settings controllers, this setter has no equality check and notifies
				// on every assignment.
				WillChangeValue ("daysleft");
				if (_strDaysLeft != null) {
					_strDaysLeft.Dispose ();
				}
				_strDaysLeft = value;
				DidChangeValue ("daysleft");
			}
		}

		[Export ("allowresend")]
		public bool AllowResend {
			get { return _blnAllowResend; }
			[Export ("setAllowresend:")] 
			set {
				// Notifies on every assignment, even when the value is unchanged.
				WillChangeValue ("allowresend");
				_blnAllowResend = value;
				DidChangeValue ("allowresend");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				// Releases the owned string and then the designer outlet.
				ViewExtensions.SafeDispose (this, new IDisposable[] { _strDaysLeft });
				ReleaseDesignerOutlets ();
			}
			base.Dispose (disposing);
		}

		public AccountConfirmation Window { get { return (AccountConfirmation)base.Window; } }

		/// <summary>
		/// Connected from the nib; released by ReleaseDesignerOutlets during disposal.
		/// </summary>
		[Outlet]
		AppKit.NSButton lnkHelp{ get; set; }

		[Export ("btnContinueClicked:")]
		private void ContinueClicked (NSObject sender)
		{
			if (this.continueClicked != null) {
				this.continueClicked ();
			}
		}

		[Export ("btnResendClicked:")]
		private void ResendClicked (NSObject sender)
		{
			if (this.resendConfirmationClicked != null) {
				this.resendConfirmationClicked ();
			}
		}

		/// <summary>
		/// Raised from the help link button; opening the link is left to the handler.
		/// </summary>
		[Export ("lnkHelpClicked:")]
		private void HelpClicked (Foundation.NSObject sender)
		{
			if (this.helpLinkClicked != null) {
				this.helpLinkClicked ();
			}
		}

		private void ReleaseDesignerOutlets()
		{
			// Setting the outlet to null after disposing makes a second call a no-op.
			if (lnkHelp != null) {
				lnkHelp.Dispose ();
				lnkHelp = null;
			}
		}
	}

	#endregion

	#region Account Expired

	/// <summary>
	/// Window subclass registered for the account expired nib; no behaviour of its own.
	/// </summary>
	[Register ("AccountExpired")]
	public class AccountExpired : NSWindow
	{
		public AccountExpired (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AccountExpired (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	/// <summary>
	/// Backs the account expired window: shows a bound email address and resend flag, and re-raises
	/// cancel and resend clicks.
	/// </summary>
	[Register ("AccountExpiredController")]
	public class AccountExpiredController : BaseWindowController, IAccountExpired
	{
		// Fields
		private bool _blnAllowResend = true;
		/// <summary>
		/// Starts as an empty NSString so the binding has an object before SetEmailAddress runs.
		/// </summary>
		private NSString _strEmail = new NSString();

		// Constructors

		public AccountExpiredController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AccountExpiredController (NSCoder coder) : base (coder)
		{
		}

		public AccountExpiredController () : base ("AccountExpired")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		public event ClickEventHandler cancelClicked;

		public event ClickEventHandler resendConfirmationEmail;

		// Methods
		public void SetEmailAddress(string pValue)
		{
			this.Email = new NSString (pValue);
		}

		public void SetAllowResendConfirmation(bool pValue)
		{
			AllowResend = pValue;
		}

		// Properties
		[Export ("email")]
		public NSString Email {
			get { return _strEmail; }
			[Export ("setEmail:")]
			set { WillChangeValue ("email"); 
				if (_strEmail != null)
					_strEmail.Dispose ();
				_strEmail = value; 
				DidChangeValue ("email"); }
		}

		[Export ("allowresend")]
		public bool AllowResend {
			get { return _blnAllowResend; }
			[Export ("setAllowresend:")]
			set { WillChangeValue ("allowresend"); _blnAllowResend = value; DidChangeValue ("allowresend"); }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				// Releases the owned email string before base disposal.
				ViewExtensions.SafeDispose (this, new IDisposable[] { _strEmail });
			}
			base.Dispose (disposing);
		}

		public AccountExpired Window { get { return (AccountExpired)base.Window; } }

		[Export ("btnCancelClicked:")]
		private void CancelClicked (NSObject sender)
		{
			if (this.cancelClicked != null) {
				this.cancelClicked ();
			}
		}

		[Export ("btnResendClicked:")]
		private void ResendClicked (Foundation.NSObject sender)
		{
			if (this.resendConfirmationEmail != null) {
				this.resendConfirmationEmail ();
			}
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}

	#endregion

	#region Activity

	/// <summary>
	/// Window subclass registered for the activity nib; no controller for it is defined here.
	/// </summary>
	[Register("Activity")]
	public class Activity : NSWindow
	{
		public Activity (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public Activity (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	#endregion
}
