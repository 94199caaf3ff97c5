using System;
using Foundation;
using AppKit;

namespace BelnoZo.Presentation.macOS
{
	[Register ("LockItem")]
	public class LockItem : NSWindow
	{
		public LockItem (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public LockItem (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
