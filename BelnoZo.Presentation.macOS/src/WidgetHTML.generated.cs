/*
 * Declares the WidgetHTML window class under its Objective-C name, with the handle and coder
 * constructors AppKit uses when loading it.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;
using AppKit;

namespace BelnoZo.Presentation.macOS
{
	[Register ("WidgetHTML")]
	public partial class WidgetHTML : NSWindow
	{
		public WidgetHTML (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WidgetHTML (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
