/*
 * Defines the window class registered with Cocoa as "CreateDirectory", with the handle and coder
 * constructors needed to create it from native code or from a nib. Its AwakeFromNib only defers to
 * the base.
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
    /// CreateDirectory window
    /// </summary>
    [Register("CreateDirectory")]
	public class CreateDirectory : NSWindow
	{
		#region constructors
		public CreateDirectory (IntPtr handle) : base (handle)
		{
        }

        [Export("initWithCoder:")]
        public CreateDirectory(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
        {

            base.AwakeFromNib();
        }
        #endregion
    }
}
