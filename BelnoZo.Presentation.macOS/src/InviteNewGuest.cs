using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS {
    /// <summary>
    /// Window class for the guest invite dialog, loaded from its XIB.
    /// </summary>
    [Register ("InviteNewGuest")]
    public class InviteNewGuest : NSWindow {
        #region Constructors
        // Called when created from unmanaged code
        public InviteNewGuest (IntPtr handle) : base (handle) {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public InviteNewGuest (NSCoder coder) : base (coder) {
        }

        public override void AwakeFromNib () {
            base.AwakeFromNib();
        }
        #endregion
    }
}
