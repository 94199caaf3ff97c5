/*
 * Declares the RenameWorkspace window class under its Objective-C name, with the handle and coder
 * constructors AppKit uses when loading it.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;
using AppKit;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RenameWorkspace")]
	public partial class RenameWorkspace : NSWindow
	{
		public RenameWorkspace (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RenameWorkspace (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
