using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{
    /// <summary>
    /// Window class for the about dialog; the Register name must match the class name used in the
    /// XIB so AppKit can instantiate it.
    /// </summary>
    [Register("About")]
    public class About : NSWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public About(IntPtr handle) : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public About(NSCoder coder) : base(coder)
        {
        }
        #endregion
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }
}
