/*
 * Window class registered with the Objective-C runtime as CreateWorkspace so a nib can create it,
 * either from a native handle or by decoding.
 */
using AppKit;
using Foundation;
using System;
namespace BelnoZo.Presentation.macOS
{
    [Register("CreateWorkspace")]
    public class CreateWorkspace : NSWindow
    {
        #region Constructors
        public CreateWorkspace(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CreateWorkspace(NSCoder coder) : base(coder)
        {
        }
        #endregion
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }
}
