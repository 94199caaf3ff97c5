/*
 * Registers an NSWindow subclass under the Objective-C name GetLink so that a nib can create it;
 * it adds no behaviour of its own.
 */
using System;

using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("GetLink")]
	public class GetLink : NSWindow
	{
		public GetLink (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public GetLink (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
