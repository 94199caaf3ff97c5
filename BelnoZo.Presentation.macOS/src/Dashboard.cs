/*
 * Window class registered with the Objective-C runtime as Dashboard, so a nib can create it
 * through the handle or decoder constructor.
 */
using AppKit;
using Foundation;
using System;
namespace BelnoZo.Presentation.macOS
{
    [Register("Dashboard")]
    public class Dashboard : NSWindow
    {
        #region Constructors
        public Dashboard(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public Dashboard(NSCoder coder) : base(coder)
        {
        }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
        #endregion
    }
}
