/*
 * Defines a window class and its controller, which loads the nib named "CloseWhileSyncWarning"
 * through the base constructor. The controller keeps no state of its own. Its two nib actions each
 * raise a matching parameterless event, continueClicked or exitClicked, and do nothing when no
 * handler is attached. Any reaction to either choice lives with the subscribers.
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
    /// CloseWhileSyncWarning window
    /// </summary>
    [Register("CloseWhileSyncWarning")]
    public class CloseWhileSyncWarning : NSWindow
    {
        #region constructors
        /// <summary>
        /// Used by the runtime to wrap an existing native window object.
        /// </summary>
        public CloseWhileSyncWarning(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the window is unarchived from the nib.
        /// </summary>
        [Export("initWithCoder:")]
        public CloseWhileSyncWarning(NSCoder coder) : base(coder)
        {
        }

        public override void AwakeFromNib()
        {

            base.AwakeFromNib();
        }
        #endregion
    }

    /// <summary>
    /// CloseWhileSyncWarning control/model/logic
    /// </summary>
    [Register("CloseWhileSyncWarningController")]
    public partial class CloseWhileSyncWarningController : BaseWindowController, ICloseWhileSyncWarning
    {
        #region constructors
        public CloseWhileSyncWarningController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CloseWhileSyncWarningController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseWhileSyncWarningController"/> class.
        /// </summary>
        public CloseWhileSyncWarningController()
            : base("CloseWhileSyncWarning")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
        #endregion

        #region ICloseWhileSyncWarning
        public event ClickEventHandler continueClicked;
        public event ClickEventHandler exitClicked;
        #endregion

        /// <summary>
        /// Only forwards to the base, since the controller owns no native fields.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The cast throws if the loaded window is not a CloseWhileSyncWarning.
        /// </summary>
        new public CloseWhileSyncWarning Window
        {
            get { return (CloseWhileSyncWarning)base.Window; }
        }

        #region Events
        #region ICloseWhileSyncWarning implemented
        /// <summary>
        /// The selector must match the action connected in the nib, or the button loses its link.
        /// </summary>
        [Action("btnContinueClicked:")]
        void btnContinueClicked(NSObject pSender)
        {
            if (continueClicked!=null)
                continueClicked();
        }

        [Action("btnExitClicked:")]
        void btnExitClicked(NSObject pSender)
        {
            if (exitClicked != null)
                exitClicked();
        }
        #endregion
        #endregion
    }
}
