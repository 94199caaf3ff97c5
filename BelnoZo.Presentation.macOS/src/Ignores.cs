using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS {
    /// <summary>
    /// Window class for the ignores dialog, loaded from its XIB.
    /// </summary>
    [Register ("Ignores")]
    public class Ignores : NSWindow {
        #region Constructors
        // Called when created from unmanaged code
        public Ignores (IntPtr handle) : base (handle) {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public Ignores (NSCoder coder) : base (coder) {
        }

        public override void AwakeFromNib () {
            base.AwakeFromNib();
        }
        #endregion
    }
}
