using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RebootRequired")]
	public class RebootRequired : NSWindow
	{
		#region Constructor

		// Called when created from unmanaged code
		public RebootRequired (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RebootRequired (NSCoder coder) : base (coder)
		{
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion
	}
}
