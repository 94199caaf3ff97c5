using AppKit;
using Foundation;
using System;

namespace BelnoZo.Presentation.macOS {
    [Register("UnlockItem")]
    public partial class UnlockItem : NSWindow {
        #region Constructors

        // Called when created from unmanaged code
        public UnlockItem(IntPtr handle) : base(handle) {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public UnlockItem(NSCoder coder) : base(coder) {
        }

        #endregion

        /// <summary>
        /// Only forwards to the base; the window's content is set up by its controller.
        /// </summary>
        public override void AwakeFromNib() {
            base.AwakeFromNib();
        }
    }
}
