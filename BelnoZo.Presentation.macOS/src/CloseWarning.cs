/*
 * Defines a window class and its controller, which loads the nib named "CloseWarning" through the
 * base constructor. The controller's only state is the do-not-show-again flag. Cocoa reaches it
 * under the key "donotshowagain", with change notices around every write so a control bound to
 * that key sees each update. Clicking OK raises okClicked with the flag's value at that moment.
 */
namespace BelnoZo.Presentation.macOS
{
    using System;
	using Foundation;
	using Logging;
	using BelnoZo.Presentation.Interfaces;
	using BelnoZo.Presentation.Interfaces.Properties;
	using AppKit;

    /// <summary>
    /// CloseWarning window
    /// </summary>
    [Register("CloseWarning")]
	public class CloseWarning : NSWindow
	{
		#region constructors
		public CloseWarning (IntPtr handle) : base (handle)
		{
        }

        [Export("initWithCoder:")]
        public CloseWarning(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
        {

            base.AwakeFromNib();
        }
        #endregion
    }

    /// <summary>
    /// CloseWarning control/model/logic
    /// </summary>
    [Register("CloseWarningController")]
    public partial class CloseWarningController : BaseWindowController, ICloseWarning
    {
        #region members
        /// <summary>
        /// Backs DoNotShowAgain and starts false, so okClicked passes false unless the setter has
        /// run.
        /// </summary>
        private bool _intDoNotShowAgain = false;
        #endregion

        #region constructors
        public CloseWarningController (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public CloseWarningController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CloseWarningController"/> class.
		/// </summary>
        public CloseWarningController()
            : base("CloseWarning")
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
        }
        #endregion

        #region ICloseWarning
        public event closeWarningOkClicked okClicked;

        /// <summary>
        /// Set visibility of DoNotShowAgain checkbox
        /// </summary>
        public bool DoNotShowAgain
        {
            // Getter and setter are exported separately as "donotshowagain" and
            // "setDonotshowagain:", the key-value coding names Cocoa uses for this key.
            [Export ("donotshowagain")]
            get
            {
                return _intDoNotShowAgain;
            }

            [Export ("setDonotshowagain:")]
            set
            {
                // The notices bracket the store on every set, even when the value is unchanged.
                this.WillChangeValue("donotshowagain");
                _intDoNotShowAgain = value;
                this.DidChangeValue("donotshowagain");
            }
        }
        #endregion

        /// <summary>
        /// Unlike the wizard controller, this Dispose does not call ReleaseDesignerOutlets, which
        /// is empty for this class.
        /// </summary>
        protected override void Dispose (bool disposing)
		{
            base.Dispose(disposing);
		}

        /// <summary>
        /// The cast throws if the loaded window is not a CloseWarning.
        /// </summary>
        new public CloseWarning Window
        {
            get { return (CloseWarning)base.Window; }
        }

        #region Events
        #region ICloseWarning implemented
        [Action("btnOKClicked:")]
        void btnOKClicked(NSObject sender)
        {
            // Skips the call when no handler is attached.
            if (okClicked != null)
                okClicked(DoNotShowAgain);
        }
        #endregion
        #endregion
    }
}
