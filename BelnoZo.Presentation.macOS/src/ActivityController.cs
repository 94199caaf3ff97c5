namespace BelnoZo.Presentation.macOS
{
	using System;
	using Foundation;
	using Logging;
	using AppKit;
	using Threading;
	using BelnoZo.Presentation.Interfaces;
	using BelnoZo.Presentation.Interfaces.Properties;
	using CoreGraphics;
	using BelnoZo.Branding;

	/// <summary>
	/// Registered under this name so the nib and the Objective-C runtime can find and instantiate
	/// the controller.
	/// </summary>
	[Register("ActivityController")]
	public class ActivityController : BaseWindowController, IActivity
	{
        /// <summary>
        /// Backing field for Paused. Change it only through the property so key-value observers are
        /// notified.
        /// </summary>
        private bool    _blnPaused = false;

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public ActivityController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ActivityController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="ActivityController"/> class.
		/// </summary>
        public ActivityController()
            : base("Activity")
        {
		}

		public override void AwakeFromNib()
		{
            base.AwakeFromNib();
        }

        /// <summary>
        /// Adds next log text
        /// </summary>
        public void AddText(string pText)
        {
            // Instead of setting the value of txtActivity we insert the string at the end which prevents multiple traversals to the UI thread
            txtActivity.Replace(new NSRange(txtActivity.String.Length, 0), pText);
            // Autoscrolls else the view would start from the first line
            txtActivity.ScrollRangeToVisible(new NSRange(txtActivity.String.Length - 1, 0));
        }

        /// <summary>
        /// Clears the logging view
        /// </summary>
        public void ClearText()
        {
            txtActivity.TextStorage.MutableString.SetString(new NSString());
        }

        /// <summary>
        /// Fills the localized title with the app display name and the given workspace name. It
        /// assigns through WindowTitle so bindings to "windowtitle" update.
        /// </summary>
        public void setWorkspaceLabel(string pValue)
        {
            WindowTitle = new NSString(string.Format(LocalizedStrings.Activity_Title, BrandSettings.AppDisplayName, pValue));
        }

        /// <summary>
        /// Connected to the nib outlet "txtactivity". The name must match the nib exactly.
        /// </summary>
        [Outlet("txtactivity")]
        NSTextView txtActivity { get; set; }

        [Action("btnClearClicked:")]
        void ClearClicked (NSObject sender)
        {
            if (clearClicked != null)
                clearClicked();
        }

		[Action("btnPauseClicked:")]
		void PauseClicked (NSObject sender)
        {
            if (pauseClicked != null)
                pauseClicked();

            // Paused is set after the handlers run, so a subscriber sees the old state while it
            // handles the click.
            Paused = true;
        }

		[Action("btnResumeClicked:")]
		void ResumeClicked (NSObject sender)
        {
            if (resumeClicked != null)
                resumeClicked();

            // Paused is cleared after the handlers run, mirroring PauseClicked.
            Paused = false;
        }

        /// <summary>
        /// Gets the paused.
        /// </summary>
        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("paused")]
        public bool Paused {
            get { return _blnPaused; }
            [Export ("setPaused:")]
            set {
                // Notifies only on a real change, so rebinding the same value sends no KVO
                // messages.
                if (_blnPaused != value) {
                    //Tell the Key-Value-Observer that will change
                    WillChangeValue("paused");
                    _blnPaused = value;
                    DidChangeValue("paused");
                }
            }
        }

        NSString _strWindowTitle = new NSString();
        [Export ("windowtitle")]
        public NSString WindowTitle {
            get { return _strWindowTitle; }
            [Export ("setWindowtitle:")]
            set {
                // This compares references, so the old string is disposed whenever a different
                // instance arrives, even one with equal text.
                if (_strWindowTitle != value) {
                    //Tell the Key-Value-Observer that will change
                    WillChangeValue("windowtitle");
                    if (_strWindowTitle != null)
                    {
                        // The previous NSString is owned by this controller and is released here.
                        // Callers must not keep using a string after replacing it.
                        _strWindowTitle.Dispose();
                    }
                    _strWindowTitle = value;
                    DidChangeValue("windowtitle");
                }
            }
        }

        /// <summary>
        /// Hides the base Window with the typed window loaded from the nib. The cast fails if the
        /// nib's window is another class.
        /// </summary>
        new public Activity Window {
            get { return (Activity)base.Window; }
        }

        #region IActivity
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler clearClicked;

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler pauseClicked;

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler resumeClicked;
		#endregion

		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                // Releases the title string and outlets before the base class tears down the
                // native object.
                this.SafeDispose(_strWindowTitle);
                ReleaseDesignerOutlets();
            }

			base.Dispose(disposing);
		}

		/// <summary>
		/// Left empty on purpose so the base class does not overwrite the title set in the nib.
		/// </summary>
		protected override void SetWindowTitle()
		{
            //do nothing since the Title is set in the nib file
        }

        /// <summary>
        /// Disposes the text view and clears the reference, so a second dispose finds null and
        /// skips it.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (txtActivity != null)
            {
                txtActivity.Dispose();
                txtActivity = null;
            }
        }
    }
}
