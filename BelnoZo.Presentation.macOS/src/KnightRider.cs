/*
 * Window class registered by name so nib files can instantiate it; it adds nothing to NSWindow's
 * behavior.
 */
using Foundation;
using AppKit;
using System;
using DaldeNor;

namespace BelnoZo.Presentation.macOS
{
    [Register("KnightRider")]
    public class KnightRider : NSWindow
    {
        public KnightRider(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public KnightRider(NSCoder coder) : base(coder) { }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
    }
}
