/*
 * Abstract base that adapts NSWindowController to IForm for the macOS windows. Load is raised from
 * AwakeFromNib before the base call; WindowDidLoad then sets a localized title and hooks the
 * window's WillClose. When the user closes the window, closing fires, then Close unhooks
 * WillClose, raises closed and closes through the base class. Message calls are forwarded to a
 * KnightRiderController created lazily over the window, and Show, activate and showDialog all make
 * the window visible and key in the same way.
 */
using System;

using AppKit;
using Foundation;

using ObjCRuntime;

using ErrorHandling;
using Logging;

using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS {
	[Register ("BaseWindowController")]
	public abstract class BaseWindowController : NSWindowController, IForm {
		#region Privates
		private static readonly ILog log = LogManager.GetClassLogger(typeof(DashboardController));

		/// <summary>
		/// Created on first access of KnightRider and reused afterwards; it is bound to the Window
		/// that exists at that moment.
		/// </summary>
		private KnightRiderController _objKr;
		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public BaseWindowController (IntPtr handle) : base (handle){
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public BaseWindowController (NSCoder coder) : base (coder){
		}
		public BaseWindowController (string windowName) :base(windowName) {
		}
		#endregion

		#region Events
		public event LoadEventHandler load;
		public event ClosingEventHandler closing;
		public event ClosedEventHandler closed;
		public event genericEventHandler escapePressed;
		public event genericEventHandler<CloseReason> closedWithReason;
		#endregion

		#region Overrides
		public override void AwakeFromNib () {
			// Fires before base.AwakeFromNib, unlike MainMenuController, which calls base first.
			if (load != null) {
				load ();
			}
			base.AwakeFromNib ();
		}

		public override void WindowDidLoad () {
			base.WindowDidLoad ();
			SetWindowTitle ();

			// Hooked here rather than in a constructor because Window is available once the window
			// has loaded.
			Window.WillClose += Window_WillClose;
		}

		public override void Close () {
			try {
				// Unhooking before base.Close matters because closing the window raises WillClose
				// again; without it Window_WillClose would call Close recursively. Any exception
				// while unhooking is logged at debug level and ignored, so closed is still raised.
				Window.WillClose -= Window_WillClose;
			} catch {
				log.Debug ("Window was called when disposed");
            }
			if (closed != null) {
				closed (this);
			}
			base.Close ();
		}
		#endregion

		#region interface functions
		/// <summary>
		/// Path for a user-initiated close: closing is raised first, then Close raises closed, so
		/// subscribers see both events in that order.
		/// </summary>
		private void Window_WillClose (object sender, EventArgs e) {
			if (closing != null) {
				closing ();
			}
			Close ();
		}

		protected KnightRiderController KnightRider {
			get {
				if (_objKr == null) {
					_objKr = new KnightRiderController (Window);
				}
				return _objKr;
			}
		}

		public void SetMessage (LogCode pCode, GUIKnightRiderType pType) {
			this.KnightRider.SetMessage(pCode, pType);
		}

		public void SetMessage (GUIMessageCode pCode, GUIKnightRiderType pType) {
			this.KnightRider.SetMessage(pCode, pType);
		}

		public void SetMessage (int pCode, GUIKnightRiderType pType, string pMessage) {
			this.KnightRider.SetMessage(pCode, pType, pMessage);
		}

		public void SetMessage (GUIMessageCode pCode) {
			this.KnightRider.SetMessage(pCode, GUIKnightRiderType.Info);
		}

		public void SetMessage (GUIMessageCode pCode, GUIKnightRiderType pType, string pMessage) {
			this.KnightRider.SetMessage(pCode, pType, pMessage);
		}

		public void ClearMessage () {
			this.KnightRider.ClearMessage ();
		}

		public void Show (){
			Window.IsVisible = true;
			Window.MakeKeyAndOrderFront (this);
		}
		public void activate () {
			Window.IsVisible = true;
			Window.MakeKeyAndOrderFront (this);
		}
		public void showDialog () {
			Window.IsVisible = true;
			Window.MakeKeyAndOrderFront (this);
		}
		public void setRighToLeft (bool RightToLeft) { }
		/// <summary>
		/// Builds the resource key from the runtime type name with every "Controller" removed plus
		/// "_Title"; for example, DashboardController gives "Dashboard_Title". The string is first
		/// formatted with the app display name. If lookup or formatting throws, the raw string is
		/// tried instead, and if that also throws or the result is blank, a warning is logged and
		/// the window keeps its existing title.
		/// </summary>
		protected virtual void SetWindowTitle (){
			string title = null;
			
			try {
				title = string.Format(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.getString(this.GetType ().Name.Replace ("Controller", string.Empty) + "_Title"),
										  BelnoZo.Branding.BrandSettings.AppDisplayName);
			} catch {
				try {
					title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.getString (this.GetType ().Name.Replace ("Controller", string.Empty) + "_Title");
				} catch  {
				}
			}
				
			if(string.IsNullOrWhiteSpace(title)) {
				log.Warn("No title found for '" + this.GetType ().Name + "'");
				return;
			} else {
				Window.Title = title;
			}
		}

		/// <summary>
		/// A window that is merely hidden also counts as closed, since only IsVisible is checked.
		/// </summary>
		public bool getClosed () {
			return !Window.IsVisible;
		}
		#endregion
		
		/// <summary>
		/// Hides the inherited property but returns the same base window.
		/// </summary>
		public new NSWindow Window {
			get {
				return base.Window;
			}
		}
		}
}
