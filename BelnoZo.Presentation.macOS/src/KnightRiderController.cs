using Foundation;
using AppKit;
using ErrorHandling;
using System;
using Logging;
using BelnoZo.Presentation.macOS;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Shows status messages in a sheet attached to the parent window. The busy/error/info flags
	/// are exposed for bindings.
	/// </summary>
	[Register ("KnightRiderController")]
	public class KnightRiderController : NSWindowController
	{
		#region Public Properties

		[Outlet ("prgIndicator")]
        public AppKit.NSProgressIndicator ProgressIndicator { get; set; }

		[Outlet ("lblMessage")]
        public AppKit.NSTextField MessageLabel { get; set; }

		[Outlet ("btnClose")]
        public AppKit.NSButton CloseButton { get; set; }

        private GUIKnightRiderType _enmStatus;
		private NSString _strMessage;
		private NSWindow _wndParent;
		private bool _blnIsLoaded;
		private nint _sessionID;

		#endregion

		#region Public Methods

		public KnightRiderController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public KnightRiderController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Parent window the sheet attaches to. Resize depends on its width, so it must not be
		/// null.
		/// </summary>
		public KnightRiderController (NSWindow parent) : base ("KnightRider")
		{
			_wndParent = parent;
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			CloseButton.Bordered = false;
			CloseButton.Title = string.Empty;
			CloseButton.Image = Icons.Instance.icon_close;
		}

		public new KnightRider Window {
			get { return (KnightRider)base.Window; }
		}

		#endregion

		#region Private Methods

		[Export("message")]
		public NSString Message
		{
			get
			{
				return _strMessage;
			}
			[Export("setMessage:")]
			set
			{
				WillChangeValue ("message");

				// Disposes the previous NSString, so a value given to this setter must not be used
				// by the caller afterwards.
				_strMessage?.Dispose();

				_strMessage = value;

				DidChangeValue ("message");
			}
		}

		public GUIKnightRiderType Status
		{
			get
			{
				return _enmStatus;
			}
			set
			{
				// Busy, Error and Info are all derived from this value, so observers of all three
				// keys are told about the change.
				if(_enmStatus != value)
				{
					// The change notifications close in the reverse order from how they open.
					WillChangeValue ("busy");
					WillChangeValue ("error");
					WillChangeValue ("info");

					_enmStatus = value;

					DidChangeValue ("info");
					DidChangeValue ("error");
					DidChangeValue ("busy");
				}
			}
		}

		[Export("busy")]
		public bool Busy
		{
			get
			{
				return _enmStatus == GUIKnightRiderType.Busy;
			}
		}

		[Export("error")]
		public bool Error
		{
			get
			{
				return _enmStatus == GUIKnightRiderType.Error;
			}
		}

		[Export("info")]
		public bool Info
		{
			get
			{
				return _enmStatus == GUIKnightRiderType.Info;
			}
		}

		/// <summary>
		/// Sets the status to None, which clears all three flags, and then takes down the sheet.
		/// </summary>
		public void ClearMessage()
		{
			this.Message = new NSString();
			this.Status = GUIKnightRiderType.None;
            close();
		}

		/// <summary>
		/// The enum name is used as the localization key, and the raw name is shown when no
		/// translation exists.
		/// </summary>
		public void SetMessage (LogCode pCode, GUIKnightRiderType pType)
		{
			// Update the member variable.
			this.Status = pType;

			// converting Enum errorcode to string (key for localized error string).
			string lCode = pCode.ToString ();
			// Searching for the appropriate localized string. 
			string lLocalizedError = LocalizedStrings.getString (lCode);
			// If a valid localized string can be found, then update the total (error) message.
			if(!string.IsNullOrEmpty (lLocalizedError)) this.Message = new NSString(lLocalizedError);
			// Otherwise send the error message as the LogCode...
			else this.Message = new NSString (lCode);

			show();
		}

		public void SetMessage (GUIMessageCode pCode, GUIKnightRiderType pType)
		{
			// Update the member variable.
			this.Status = pType;

			// converting Enum errorcode to string (key for localized error string).
			string lCode = pCode.ToString ();
			// Searching for the appropriate localized string. 
			string lLocalizedError = LocalizedStrings.getString (lCode);
			// If a valid localized string can be found, then update the total (error) message.
			if(!string.IsNullOrEmpty (lLocalizedError)) this.Message = new NSString(lLocalizedError);
			// Otherwise send the error message as the LogCode...
			else this.Message = new NSString (lCode);

			show();
		}

		/// <summary>
		/// The localized text of the code with pMessage put in its placeholder; without a translation, pMessage
		/// alone.
		/// </summary>
		public void SetMessage (GUIMessageCode pCode, GUIKnightRiderType pType, string pMessage)
		{
			this.Status = pType;
			string lLocalized = LocalizedStrings.getString (pCode.ToString ());
			this.Message = new NSString (string.IsNullOrEmpty (lLocalized) ? (pMessage ?? string.Empty) : string.Format (lLocalized, pMessage));
			show();
		}

		/// <summary>
		/// Codes that are not defined in LogCode show pMessage unchanged. Known codes without a
		/// translation show "Error &lt;code&gt;: &lt;message&gt;".
		/// </summary>
		public void SetMessage (int pCode, GUIKnightRiderType pType, string pMessage)
		{
			// Check if the incoming errorcode is valid 
			if (Enum.IsDefined (typeof (LogCode), pCode)) {
				// Convert the incoming Int to a valid Enum member...
				LogCode lLogCode = (LogCode)Enum.ToObject (typeof (LogCode), pCode);
				// Searching for the appropriate localized string. 
				string lLocalizedError = LocalizedStrings.getString (lLogCode.ToString ());
				// If a valid localized string can be found, then update the total (error) message.
				if(!string.IsNullOrEmpty (lLocalizedError)) this.Message = new NSString(lLocalizedError);
				// Otherwise send the error message as the LogCode...
				else this.Message = new NSString ("Error " + pCode.ToString() + ": " + pMessage);
			} else {
				// Unknown error code: show the plain error message.
				Message = new NSString (pMessage);
			}

			// Update the member variable.
			this.Status = pType;

			show();
		}

		#endregion

		#region Window stuff
		static readonly ILog log = LogManager.GetClassLogger (typeof (KnightRider));

		/// <summary>
		/// The nib is loaded once. If loading fails, it is tried again on the next call, and until
		/// then no sheet is shown.
		/// </summary>
		private void show()
        {
            if (!_blnIsLoaded)
                _blnIsLoaded = NSBundle.LoadNib("KnightRider.nib", this);
            if(_blnIsLoaded)
            {

                Resize();
                NSApplication.SharedApplication.BeginSheet(Window, _wndParent);
                return;
            }
            log.Warn("Unable to load nib, does the nib file exist?");
		}

		public void close ()
		{
            // Stops any modal session and ends the sheet before hiding the window, so the parent
            // window no longer stays blocked.
            NSApplication.SharedApplication.StopModalWithCode(8);
            NSApplication.SharedApplication.EndSheet(Window, 9);
            base.Window.OrderOut(this);
		}

		/// <summary>
		/// Makes the sheet 25 points narrower than the parent, pins the close button to the right
		/// edge, and stretches the label up to the button. For example, a parent 800 wide gives a
		/// sheet 775 wide.
		/// </summary>
		public void Resize()
		{
			// Make sure window is sized correctly. 
			if(this.Window != null)
			{
                var windowFrame = Window.Frame;
                windowFrame.Width = _wndParent.Frame.Size.Width - 25;
                Window.SetFrame(windowFrame, true);

                var closeButtonHeight = CloseButton.Frame.Size.Height;
                var closeButtonWidth = CloseButton.Frame.Size.Width;
                var closeButtonXPos = Window.Frame.Size.Width - closeButtonWidth;
                var closeButtonYPos = CloseButton.Frame.Location.Y;
                CloseButton.Frame = new CoreGraphics.CGRect(closeButtonXPos, closeButtonYPos, closeButtonWidth, closeButtonHeight);

                var newLabelWidth = Window.Frame.Size.Width - MessageLabel.Frame.Location.X - CloseButton.Frame.Size.Width;
                var newSize = new CoreGraphics.CGSize(newLabelWidth, MessageLabel.Frame.Size.Height);

                MessageLabel.SetFrameSize(newSize);
			}
		}

		#endregion

		#region IDisposable implementation

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				// The parent window was passed in from outside and stays with its owner.
				this.SafeDispose(this.Message);
				// And finally free the dangling resources
				ReleaseDesignerOutlets();
			}
			// And do the base implementation
			base.Dispose (disposing);
		}
		#endregion

		#region Actions
		[Action ("btnClose:")]
		void prefsBtnOK_Click (Foundation.NSObject sender)
		{
            ClearMessage();
        }
        #endregion

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose(ProgressIndicator, MessageLabel, CloseButton);
		}
    }
}
