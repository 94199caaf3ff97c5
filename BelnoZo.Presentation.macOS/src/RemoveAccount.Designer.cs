using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RemoveAccount")]
	public class RemoveAccount : NSWindow
	{
		#region Constructor

		// Called when created from unmanaged code
		public RemoveAccount (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RemoveAccount (NSCoder coder) : base (coder)
		{
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion
	}
}
