using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("NoClientSettings")]
	public class NoClientSettings : NSWindow
	{
		#region Constructor

		// Called when created from unmanaged code
		public NoClientSettings (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public NoClientSettings (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion
	}
}
