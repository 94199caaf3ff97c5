/*
 * Shows one account entry of a logon screen, loaded from the "LogonAccount" nib, and exposes its
 * email, password, two-factor code, username, remember-password and logon state as
 * key-value-observable properties for nib bindings. Button actions read those properties and raise
 * logonClicked, logoffClicked or forgotPasswordClicked, and the logon itself is left to
 * subscribers. The NSString setters dispose the wrapper they replace, and Dispose releases the
 * email, password and two-factor strings along with the designer outlets. SetNextAccount links the
 * Tab order between consecutive entries, and SetShowUsername resizes the view when the username
 * field is shown or hidden.
 */
using System;																																																			
using IO.Path;
using ObjCRuntime;
using CoreGraphics;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using Logging;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
	#region	View
	[Register ("LogonAccount")]
	public class LogonAccount : NSView
	{
		#region	Constructors

		public LogonAccount(IntPtr handle) : base(handle)
		{
			this.Initialize();
		}

		[Export("initWithCoder:")]
		public LogonAccount(NSCoder coder) : base(coder)
		{
			this.Initialize();
		}

		void Initialize()
		{
		}

		/// <summary>
		/// Answers a Cocoa copy request with this same instance; the extra retain gives the caller
		/// the owned reference that copy semantics promise, so the "copy" and the original are one
		/// object.
		/// </summary>
		[Export("copyWithZone:")]
		public NSObject CopyWithZone(IntPtr zone)
		{
			DangerousRetain();
			return this;
		}
		
		#endregion
	}
	#endregion

	#region	Controller
	[Register ("LogonAccountController")]
	public class LogonAccountController : NSViewController
	{
		#region private variables

		private static readonly ILog log = LogManager.GetClassLogger(typeof(LogonAccountController));

		// Binded properties
		private NSString _strEmail;
		private NSString _strPassword;
		private NSString _strTwoFactorCode;
		private NSString _strUsername;
		private bool _bPasswordIsNotEmpty;
		private bool _bRememberPassword;
		private bool _bAllowRememberPassword;
		private bool _twoFactorAuth = false;
		/// <summary>
		/// Also drives the derived loggedOff value, so it must be changed through LogonStatus for
		/// both keys to be announced.
		/// </summary>
		private GUILogonState _logonStatus;
		
		#endregion

		#region events

		/// <summary>
		/// Raised with the email, password, two-factor code and remember flag; the NSString values
		/// are passed where strings are expected.
		/// </summary>
		public event genericEventHandler<string, string, string, bool> logonClicked;
		public event genericEventHandler<string> logoffClicked;
		public event genericEventHandler<string> forgotPasswordClicked;
		#endregion

		#region properties
		// Strongly typed view accessor
		public new LogonAccount View
		{
			get {
				return (LogonAccount)base.View;
			}
		}
		#endregion
		
		#region outlets
		[Outlet]
		public NSArrayController LogonAccountsArrayController
		{
			get;
			set;
		}

		[Outlet ("txtPassword")]
		public NSSecureTextField	PasswordField { get; set; }
		
		[Outlet ("txtUsername")]
		public NSTextField UsernameField { get; set; }

		[Outlet ("txtTwoFactorCode")]
		public NSTextField TwoFactorCodeField { get; set; }

		[Outlet ("slider")]
		public NSView	Slider { get; set; }
		
		[Outlet ("btnLogon")]
		public NSButton	Logon { get; set; }
		
		[Outlet ("lnkForgotPassword")]
		public BRABERIALinkButton ForgotPassword { get; set; }

		#endregion

		#region constructors

		public LogonAccountController(IntPtr handle) : base(handle)
		{
			this.Initialize();
		}

		[Export("initWithCoder:")]
		public LogonAccountController(NSCoder coder) : base(coder)
		{
			this.Initialize();
		}
	
		/// <summary>
		/// Loads the nib through the parameterless constructor first, then sets the email and
		/// status fields directly, so no change notification is sent for them.
		/// </summary>
		public LogonAccountController(string email, GUILogonState logonState) : this()
		{
			this._strEmail = new NSString(email);
			this._logonStatus = logonState;
		}

		// Call to load from the XIB/NIB file
		public LogonAccountController() : base("LogonAccount", NSBundle.MainBundle)
		{
			this.Initialize();
		}
		
		// Shared initialization code
		void Initialize()
		{
		}
		
		#endregion

		/// <summary>
		/// Links the keyboard loop so Tab moves from this entry's password field and logon button
		/// to the matching controls of nextAccount. Each link is skipped while the outlet is null,
		/// for example after the outlets were released. nextAccount must not be null.
		/// </summary>
		internal void SetNextAccount(LogonAccountController nextAccount)
		{
			if (this.PasswordField != null)
			{
				this.PasswordField.NextKeyView = nextAccount.PasswordField;
			}
			if (this.Logon != null)
			{
				this.Logon.NextKeyView = nextAccount.Logon;
			}
		}
		
		#region Binding properties
		[Export ("email")]
		public NSString Email
		{
			get { return this._strEmail; }
			set
			{
				// An equal value sends no notification and keeps the current wrapper from being
				// disposed.
				if (value != this._strEmail)
				{
					this.WillChangeValue ("email");
					if (this._strEmail != null)
						this._strEmail.Dispose();
					this._strEmail = value;
					this.DidChangeValue ("email");
				}
			}
		}

		[Export ("passwordIsNotEmpty")]
		public bool PasswordIsNotEmpty
		{
			get { return this._bPasswordIsNotEmpty; }
			set
			{
				if (value != this._bPasswordIsNotEmpty)
				{
					this.WillChangeValue ("passwordIsNotEmpty");
					this._bPasswordIsNotEmpty = value;
					this.DidChangeValue ("passwordIsNotEmpty");
				}
			}
		}

		[Export ("password")]
		public NSString Password
		{
			get { return this._strPassword; }
			set
			{
				if (value != this._strPassword)
				{
					this.WillChangeValue("password");
					if (this._strPassword != null)
						this._strPassword.Dispose();
					this._strPassword = value;
					// Updated inside the password change so observers of passwordIsNotEmpty see it
					// in the same step: null or "" gives false, "abc" gives true.
					this.PasswordIsNotEmpty = value != null && value.Length > 0;
					this.DidChangeValue("password");
				}
			}
		}

		[Export ("twofactorcode")]
		public NSString TwoFactorCode
		{
			get { return this._strTwoFactorCode; }
			set
			{
				if (value != this._strTwoFactorCode)
				{
					this.WillChangeValue("twofactorcode");
					if (this._strTwoFactorCode != null)
						this._strTwoFactorCode.Dispose();
					this._strTwoFactorCode = value;
					this.DidChangeValue("twofactorcode");
				}
			}
		}

		[Export ("rememberPassword")]
		public bool RememberPassword
		{ 
			get { return this._bRememberPassword; }
			set 
			{ 
				if (value != this._bRememberPassword)
				{
					this.WillChangeValue("rememberPassword");
					this._bRememberPassword = value;
					this.DidChangeValue("rememberPassword");
				}
			}
		}
		[Export ("logonStatus")]
		public GUILogonState LogonStatus
		{ 
			get { return this._logonStatus; }
			set 
			{ 
				// loggedOff is derived from the status, so both keys are announced around the one
				// assignment, with the notifications closed in reverse order.
				if (value != this._logonStatus)
				{
					this.WillChangeValue("logonStatus");
					this.WillChangeValue("loggedOff");
					this._logonStatus = value;
					this.DidChangeValue("loggedOff");
					this.DidChangeValue("logonStatus");
				}
			}
		}

		/// <summary>
		/// True only for GUILogonState.LoggedOff; it has no setter and relies on LogonStatus for
		/// its change notifications.
		/// </summary>
		[Export("loggedOff")]
		public bool LoggedOff
		{
			get 
			{
				if (this._logonStatus == GUILogonState.LoggedOff)
					return true;
				else
					return false;
			}
		}

		[Export ("allowRememberPassword")]
		public bool AllowRememberPassword 
		{
			get { return this._bAllowRememberPassword; }
			set 
			{ 
				if (value != this._bAllowRememberPassword)
				{
					this.WillChangeValue("allowRememberPassword");
					this._bAllowRememberPassword = value;
					this.DidChangeValue("allowRememberPassword");
				}
			}
		}

		[Export ("twoFactorAuth")]
		public bool TwoFactorAuth
		{
			get { return this._twoFactorAuth; }
			set 
			{ 
				if (value != this._twoFactorAuth)
				{
					this.WillChangeValue("twoFactorAuth");
					this._twoFactorAuth = value;
					this.DidChangeValue("twoFactorAuth");
				}
			}
		}

		[Export ("username")]
		public NSString Username
		{
			get { return this._strUsername; }
			set
			{
				// Unlike the other string setters this one notifies on every assignment; the old
				// wrapper is disposed only when a different instance arrives, so reassigning the
				// same object keeps it usable.
				this.WillChangeValue("username");
				if (this._strUsername != null && !object.ReferenceEquals(this._strUsername, value))
					this._strUsername.Dispose();
				this._strUsername = value;
				this.DidChangeValue("username");
			}
		}

		#endregion
		
		public void SetShowUsername(bool pShowUsername)
		{
			// Acts only when the requested visibility differs from the current one, so repeated
			// calls do not grow or shrink the view twice.
			if (pShowUsername != !this.UsernameField.Hidden)
			{
				//ESTIMATED Size of the UsernameField itself plus some padding
				nfloat height = this.UsernameField.Frame.Height + 5;

				this.UsernameField.Hidden = !pShowUsername;

				if (pShowUsername)
				{
					// The view grows and the slider's origin drops by the same amount to make room
					// for the field; e.g. a 22-point field gives 27, a 200-high view becomes 227
					// and a slider at y 50 moves to 23.
					this.View.SetFrameSize(new CGSize(this.View.Frame.Width, this.View.Frame.Height + height));
			
					this.Slider.SetFrameOrigin(new CGPoint(this.Slider.Frame.X, this.Slider.Frame.Y - height));
				}
				else
				{
					// Reverses the show case with the same computed height, restoring the earlier
					// size and position.
					this.View.SetFrameSize(new CGSize(this.View.Frame.Width, this.View.Frame.Height - height));
				
					this.Slider.SetFrameOrigin(new CGPoint(this.Slider.Frame.X, this.Slider.Frame.Y + height));
				}
			}
		}

		/// <summary>
		/// Same copy behaviour as the view: the controller itself is retained and returned.
		/// </summary>
		[Export("copyWithZone:")]
		public NSObject CopyWithZone(IntPtr zone)
		{
			DangerousRetain();
			return this;
		}

		public override void AwakeFromNib()
		{
			//Initialize username field
			this.UsernameField.Hidden = true;

			// Hiding the field at load means the first SetShowUsername(true) is the call that
			// grows the view.
			base.AwakeFromNib();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this._strEmail != null)
					this._strEmail.Dispose();
				
				if (this._strPassword != null)
					this._strPassword.Dispose();

				if (this._strTwoFactorCode != null)
					this._strTwoFactorCode.Dispose();

				// Disposes each outlet and clears its property.
				ReleaseDesignerOutlets();
			}

			base.Dispose(disposing);
		}

		[Action("btnLogonClicked:")]
		void LogonCLicked(NSObject sender)
		{
			// A missing password is replaced through the setter, so logonClicked gets an empty
			// string rather than null and passwordIsNotEmpty is announced as false. The two-factor
			// code is passed as it is and can be null.
			if (this.Password == null)
			{
				this.Password = new NSString(string.Empty);
			}

			// With no subscriber the click has no effect.
			if (this.logonClicked != null)
				this.logonClicked(Email, Password, TwoFactorCode, RememberPassword);
		}
		
		[Action("btnLogoffClicked:")]
		void LogoffClicked(NSObject sender)
		{
			if (this.logoffClicked != null)
				this.logoffClicked(this.Email);
		}
		
		[Action("btnForgotPasswordClicked:")]
		void ForgotPasswordClicked(NSObject sender)
		{
			if (this.forgotPasswordClicked != null)
				this.forgotPasswordClicked(this.Email);
		}

		[Action ("userHitEnter:")]
		void UserHitEnter(NSObject sender)
		{
			// Pressing Enter follows the same path as the logon button, including the
			// empty-password substitution.
			LogonCLicked(sender);
		}

		/// <summary>
		/// Nulling each property after disposing it lets later null checks, such as those in
		/// SetNextAccount, skip released controls.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (this.LogonAccountsArrayController != null)
			{
				this.LogonAccountsArrayController.Dispose();
				this.LogonAccountsArrayController = null;
			}
			if (this.UsernameField != null)
			{
				this.UsernameField.Dispose();
				this.UsernameField = null;
			}
			if (this.PasswordField != null)
			{
				this.PasswordField.Dispose();
				this.PasswordField = null;
			}
			if (this.TwoFactorCodeField != null)
			{
				this.TwoFactorCodeField.Dispose();
				this.TwoFactorCodeField = null;
			}
			if (this.Slider != null)
			{
				this.Slider.Dispose();
				this.Slider = null;
			}
			if (this.Logon != null)
			{
				this.Logon.Dispose();
				this.Logon = null;
			}
			if (this.ForgotPassword != null)
			{
				this.ForgotPassword.Dispose();
				this.ForgotPassword = null;
			}
		}
	}
	#endregion
}
